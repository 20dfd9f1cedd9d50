/*
 * A name and value pair that Block.serialize writes as one XML field element.
 */
using System.Xml.Serialization;

public class Fields {
    
    public string name;
    public string value;
    public bool isVisibe;
    public bool isEditable;

    public Fields(string name, string value) {
        this.name = name;
        this.value = value;
    }
}
