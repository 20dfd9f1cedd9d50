/*
 * Holds two connections; findBestConnection puts the dragged block's first.
 */
using System;
using UnityEngine;

public class Tuple {
	public Connection input;
	public Connection output;
	public Tuple(Connection i, Connection o){
		input = i;
		output=o;
	}

}
