/*
 * Mutable 2D point; setFrom copies another point's x and y.
 */
namespace blockly {
	public class WorkspacePoint {
		public float x;
		public float y;

		public WorkspacePoint(){
		}

		public WorkspacePoint(float x1, float y1){
			x = x1;
			y = y1;
		}

		public void setFrom(WorkspacePoint other){
			x = other.x;
			y = other.y;
		}
	}
}
