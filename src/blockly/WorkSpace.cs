/*
 * Keeps the block workspace: a list of root blocks plus four y-sorted connection lists used to
 * find a snap target for a dragged block. findBestConnection tries each of the block's connections
 * through closestConnection, which picks the partner list. YSortedList.searchForClosest then
 * binary-searches by y and scans outward, with isConnectionAllowed filtering candidates. A
 * next-connection join takes the lower block off the roots and links it through connectAfter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace blockly {
	public class WorkSpace {
		/// <summary>
		/// closestConnection indexes oppositeLists by getType(), so connection types must be 0 to
		/// 3. Each slot holds the partner of the same slot in matchingLists; for example, slot 0
		/// pairs previous with next.
		/// </summary>
		private YSortedList[] matchingLists = new YSortedList[]{ mPreviousConnections, mNextConnections, mInputConnections, mOutputConnections };
		private YSortedList[] oppositeLists = new YSortedList[]{ mNextConnections, mPreviousConnections, mOutputConnections, mInputConnections };

		/// <summary>
		/// These lists are static, so every WorkSpace instance shares them, and they exist before
		/// the instance arrays above take their references.
		/// </summary>
		private static YSortedList mPreviousConnections = new YSortedList();
		private static YSortedList mNextConnections = new YSortedList();
		private static YSortedList mInputConnections = new YSortedList();
		private static YSortedList mOutputConnections = new YSortedList();

		private List<Block> mRootBlocks = new List<Block>();
		BlocklyXmlHelper xmlHelper = new BlocklyXmlHelper();
	
		/// <summary>
		/// Keeps connections in ascending y so a search only scans the band within a radius of a
		/// given y; entries with equal y can sit in any order.
		/// </summary>
		private class YSortedList {
			private List<Connection> mConnections = new List<Connection>();

			/// <summary>
			/// Inserts at the binary-search slot to keep the order, and throws only when conn
			/// already sits at exactly that slot.
			/// </summary>
			public void addConnection(Connection conn){
				int pos = findPositionForConnection(conn);
				if(pos < mConnections.Count && conn == mConnections[pos]){
					throw new Exception("Already added.");
				}
				mConnections.Insert(pos, conn);
			}

			public void removeConnection(Connection conn){
				int pos = findConnection(conn);
				if(pos != -1){
					mConnections.RemoveAt(pos);
				}
			}

			public void clear(){
				mConnections.Clear();
			}

			private bool isInYRange(int index, float baseY, double maxRadius){
				float testY = mConnections[index].getPosition().y;
				return Math.Abs(testY - baseY) <= maxRadius;
			}

			/// <summary>
			/// Returns conn's index or -1. findPositionForConnection can land on any entry with an
			/// equal y, so this scans down and then up through that run. Matching uses exact float
			/// y, so a connection must be removed before its y changes.
			/// </summary>
			private int findConnection(Connection conn){
				if(mConnections.Count == 0){
					return -1;
				}
				int pos = findPositionForConnection(conn);
				if(pos >= mConnections.Count){
					return -1;
				}
				float y = conn.getPosition().y;
				for(int i = pos; i >= 0 && mConnections[i].getPosition().y == y; i--){
					if(mConnections[i] == conn){
						return i;
					}
				}
				for(int i = pos + 1; i < mConnections.Count && mConnections[i].getPosition().y == y; i++){
					if(mConnections[i] == conn){
						return i;
					}
				}
				return -1;
			}

			/// <summary>
			/// Binary search on y: returns some index with an equal y, otherwise the first index
			/// with a greater y. For ys [1,3,3,5], y 3 gives 2 and y 4 gives 3; an empty list gives
			/// 0.
			/// </summary>
			public int findPositionForConnection(Connection conn){
				if(mConnections.Count == 0){
					return 0;
				}
				int pos = 0;
				int end = mConnections.Count;
				float y = conn.getPosition().y;
				while(pos < end){
					int mid = (pos + end) / 2;
					float midVal = mConnections[mid].getPosition().y;
					if(midVal < y){
						pos = mid + 1;
						continue;
					}else if(midVal > y){
						end =  mid;
						continue;
					}else{
						pos = mid;
						break;
					}
				}
				return pos;
			}

			/// <summary>
			/// Scans outward from conn's slot while entries stay within maxRadius in y. bestRadius
			/// shrinks with each hit, so a later candidate must be as close or closer: with
			/// maxRadius 25, hits at 20 then 10 leave the one at 10. Returns null if none
			/// qualifies.
			/// </summary>
			public Connection searchForClosest(Connection conn, double maxRadius){
				if(mConnections.Count == 0){
					return null;
				}
				float baseY = conn.getPosition().y;
				int pos = findPositionForConnection(conn);

				Connection closest = null;
				double bestRadius = maxRadius;
				//search towards zero
				for(int i = pos - 1; i >= 0 && isInYRange(i, baseY, maxRadius); i--){
					Connection candidate = mConnections[i];
					if(WorkSpace.isConnectionAllowed(conn, candidate, bestRadius, false)){
						closest = candidate;
						bestRadius = candidate.distanceFrom(conn);
					}
				}
				//search towards last
				for(int i = pos; i < mConnections.Count && isInYRange(i, baseY, maxRadius); i++){
					Connection candidate = mConnections[i];
					if(WorkSpace.isConnectionAllowed(conn, candidate, bestRadius, false)){
						closest = candidate;
						bestRadius = candidate.distanceFrom(conn);
					}
				}
				return closest;
			}
			
			/// <summary>
			/// Collects every allowed connection in the band, skipping pairs where both ends are
			/// already connected and permitting shadow parents.
			/// </summary>
			private void getNeighbours(Connection conn, int maxRadius, List<Connection> neighbours){
				if(mConnections.Count == 0){
					return;
				}
				float baseY = conn.getPosition().y;
				int pos = findPositionForConnection(conn);
				
				//search towards zero
				for(int i = pos - 1; i >= 0 && isInYRange(i, baseY, maxRadius); i--){
					Connection candidate = mConnections[i];
					if(conn.isConnected() && candidate.isConnected()){
						continue;
					}
					if(WorkSpace.isConnectionAllowed(conn, candidate, maxRadius, true)){
						neighbours.Add(candidate);
					}
				}
				//search towards last
				for(int i = pos; i < mConnections.Count && isInYRange(i, baseY, maxRadius); i++){
					Connection candidate = mConnections[i];
					if(conn.isConnected() && candidate.isConnected()){
						continue;
					}
					if(WorkSpace.isConnectionAllowed(conn, candidate, maxRadius, true)){
						neighbours.Add(candidate);
					}
				}
			}
			
			private bool isEmpty(){
				if(mConnections.Count == 0){
					return true;
				}else{
					return false;
				}
			}
			
			private int size(){
				return mConnections.Count;
			}

			private bool contains(Connection conn){
				return findConnection(conn) != -1;
			}

			private Connection get(int i){
				return mConnections[i];
			}
		}

		/// <summary>
		/// Besides the distance check, canConnectWithReason must return 0 or 3, and an already
		/// connected output or previous candidate is refused. Unless allowShadowParent is set, a
		/// shadow parent may not take a non-shadow child.
		/// </summary>
		static private bool isConnectionAllowed(Connection moving, Connection candidate, double maxRadius, bool allowShadowParent){
			if(moving.distanceFrom(candidate) > maxRadius){
				return false;
			}
			int reasons = moving.canConnectWithReason(candidate);
			if(reasons != Connection.CAN_CONNECT 
			   && reasons != Connection.REASON_MUST_DISCONNECT){
				return false;
			}
			
			//Slight optimization where it's cheaper to check this first rather than trying to get the parent block
			if(candidate.getType() == Connection.CONNECTION_TYPE_OUTPUT || candidate.getType() == Connection.CONNECTION_TYPE_PREVIOUS){
				if(candidate.isConnected()){
					return false;
				}
			}

			if(!allowShadowParent){
				Block parentBlock;
				Block childBlock;
				// The input or next side is the parent: the moving block when it owns that side,
				// otherwise the candidate's block.
				if(moving.getType() == Connection.CONNECTION_TYPE_INPUT || moving.getType() == Connection.CONNECTION_TYPE_NEXT){
					parentBlock = moving.getBlock();
					childBlock = candidate.getBlock();
				}else{
					parentBlock = candidate.getBlock();
					childBlock = moving.getBlock();
				}
				if(parentBlock.isShadow() && !childBlock.isShadow()){
					return false;
				}
			}
			return true;
		}
		
		public void serializeToXml(){
			BlocklyXmlHelper.writeToXmlImpl(mRootBlocks);
		}
		
		/// <summary>
		/// The radius shrinks to each hit's distance, so a later connection wins only if it is at
		/// least as close; returns null on no hit. The tuple's input holds block's own connection
		/// and output the neighbour.
		/// </summary>
		public Tuple findBestConnection(Block block, float radiusConnectionWS){
			Connection bestConnection = null;
			Connection bestNeighbour = null;
			List<Connection> myConnections = block.getAllConnections();
			double shortestRadius = radiusConnectionWS;
			for(int i = 0;i<myConnections.Count;i++){
				Connection myConnection = myConnections[i];
				Connection neighbour = closestConnection(myConnection, shortestRadius);
				if(neighbour != null){
					bestConnection = myConnection;
					bestNeighbour = neighbour;
					shortestRadius = bestConnection.distanceFrom(bestNeighbour);
				}
			}
			if(bestConnection == null){
				return null;
			}
			return new Tuple(bestConnection, bestNeighbour);
			}
		
		public Connection closestConnection(Connection conn, double maxRadius){
			if(conn.isConnected()){
				return null;
			}
			YSortedList list = oppositeLists[conn.getType()];
			return list.searchForClosest(conn, maxRadius);
		}
		
		public bool removeRootBlock(Block block, bool cleanupStats){
			bool success = mRootBlocks.Remove(block);
			if(success){
				// On success the block's event workspace id is set to null.
				block.setEventWorkspaceId(null);
			}
			return success;

		}
		
		private bool removeRootBlockImpl(Block block, bool cleanupStats){
			return removeRootBlock(block, cleanupStats);
		}
		
		/// <summary>
		/// Throws if blockConnection is already joined. For a next connection, an unattached other
		/// block leaves the root list before hanging below block; if it was not a root, Remove
		/// simply returns false.
		/// </summary>
		private void connectImpl(Connection blockConnection, Connection otherConnection){
			if(blockConnection.isConnected()){
				throw new Exception("The blockConnection was already connected.");
			}
			Block block = blockConnection.getBlock();
			Block otherBlock = otherConnection.getBlock();
			switch (blockConnection.getType()) {
			
			case Connection.CONNECTION_TYPE_NEXT: {
				if(!otherConnection.isConnected()){
					removeRootBlockImpl(otherBlock, false);
				
				}
				connectAfter(block, otherBlock);
			
			}
				break;
			
			}
		}

		private void removeBlockTreeImpl(Block block){
		}
		
		public void removeBlockTree(Block block){
			removeBlockTreeImpl(block);
		}
		
		/// <summary>
		/// A shadow block already after superior is removed first, then superior's next joins
		/// inferior's previous connection.
		/// </summary>
		private void connectAfter(Block superior, Block inferior){
			Block next = superior.getNextBlock();
			if(next != null && next.isShadow()){
				removeBlockTree(next);
			}
			superior.getNextConnection().connect(inferior.getPreviousConnection());
		}

		public void loadWorkspaceContents(){
			// The sample holds two top-level stacks, a move followed by a rotate and a lone move,
			// placed at their x and y.
			string xml = "<xml xmlns=\"http://www.w3.org/1999/xhtml\">\n  <block type=\"canvas_move\" inline=\"false\" x=\"0\" y=\"34\">\n    <title name=\"DIRECTION\">FORWARD</title>\n    <next>\n      <block type=\"canvas_rotate\" inline=\"false\">\n        <title name=\"DIRECTION\">LEFT</title>\n      </block>\n    </next>\n  </block>\n  <block type=\"canvas_move\" inline=\"false\" x=\"21\" y=\"176\">\n    <title name=\"DIRECTION\">FORWARD</title>\n  </block>\n</xml>";
			mRootBlocks = xmlHelper.loadBlocksFromXml(xml);

		}

		public void resetWorkspace(){
			// Only the root list is emptied; the static connection lists keep their entries.
			mRootBlocks.Clear();
		}
		
		public bool hasBlocks(){
			return getRootBlocks().Count > 0;
		}
		
		/// <summary>
		/// Returns the live list, so caller changes alter the workspace roots.
		/// </summary>
		public List<Block> getRootBlocks(){
			return mRootBlocks;
		}
		
		public bool isRootBlock(Block block){
			for(int i = 0; i < mRootBlocks.Count; i++){
				if(mRootBlocks.ElementAt(i) == block){
					return true;
				}
			}
			return false;	
		}
	
	
	
	}

}
