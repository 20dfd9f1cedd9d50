using System;
using UnityEngine;
using blockly;





public class Connection {

	public const Int32
		     CONNECTION_TYPE_PREVIOUS 	= 0,
		     CONNECTION_TYPE_NEXT 		= 1,
		     CONNECTION_TYPE_INPUT 		= 2,
		     CONNECTION_TYPE_OUTPUT 	= 3;
	
	public const Int32
                CAN_CONNECT 			= 0,
                REASON_SELF_CONNECTION 	= 1,
                REASON_WRONG_TYPE 		= 2,
                REASON_MUST_DISCONNECT 	= 3,
                REASON_TARGET_NULL 		= 4,
                REASON_CHECKS_FAILED 	= 5;
  
 
    public Block  mBlock;
	public Inputs mInput;
    int mConnectionType;
    string []mConnectionChecks;
    public Connection mTargetConnection;
    public Connection mTargetShadowConnection;
    WorkspacePoint mPosition = new WorkspacePoint();
    bool mInDragMode;
    private string TAG = "Connection";
    public Connection( int type, string[] checks) {
        mConnectionType = type;
        mConnectionChecks = checks;
		
   }


  static int[] OPPOSITE_TYPES = { Connection.CONNECTION_TYPE_NEXT, Connection.CONNECTION_TYPE_PREVIOUS, Connection.CONNECTION_TYPE_OUTPUT, Connection.CONNECTION_TYPE_INPUT };

  /**
   * Returns if the connection is connected to another connection.
   * @return true if and only if the connection is connected to another connection.
   */
  public bool isConnected() {
    return mTargetConnection != null;
    }
  /**
	 * Gets the input associated with this connection.
	 * @return Input if this is an input connection, or null if it is not an input connection.
	 */
	public Inputs getInput () {
		return mInput;
	}
	
	/**
	 * Whether this connection is a statement input.
	 * @return True if this is a statement input, false if it is not a statement
	 * input or not an input at all.
	 */
	public bool isStatementInput() {
		if(getInput () != null){
			
		}
		return getInput () != null && getInput ().getType () == Inputs.TYPE_STATEMENT;
		
	}

  /**
   * Check if the two connections can be dragged to connect to each other.
   * @param other The connection to check for compatibility.
   * @return true if the connections can be connected.
   */
   public bool canConnect(Connection target) {
        return canConnectWithReason(target) == CAN_CONNECT;
    }

  /**
   * Connect this connection to another connection.
   * @param otherConnection Connection to connect to.
   */
    public void connect(Connection target) {
            if (target == mTargetConnection) {
                // Already connected together.  NOP.
                return;
            }
            checkConnection(target);
            // A target joined elsewhere leaves its old partner first.
            if (target.isConnected()) {
                target.disconnect();
            }
            connectInternal(target);
        
			target.connectInternal(this);
    }

    private void connectInternal(Connection target)
    {
        mTargetConnection = target;

    }

    private void disconnectInternal()
    {
        mTargetConnection = null;

    }


    // Throws an error if the connection cannot connect.
    private void checkConnection(Connection target)
    {
        switch (canConnectWithReason(target))
        {
            case CAN_CONNECT:
                break;
            case REASON_SELF_CONNECTION:
                throw new Exception("Cannot connect a block to itself.");
            case REASON_WRONG_TYPE:
                throw new Exception("Cannot connect these types.");
            case REASON_TARGET_NULL:
                throw new Exception("Cannot connect to a null connection/block");
            case REASON_MUST_DISCONNECT:
                throw new Exception("Must disconnect from current block before connecting to a new one.");
            case REASON_CHECKS_FAILED:
                throw new Exception("Cannot connect, checks do not match.");
            default:
                throw new Exception("Unknown connection failure, this should never happen!");
        }

    }

  /**
	 * Disconnect two connections.  This is the opposite of {@link #connect}.
	 */
	public void disconnect ()
    {
        if (mTargetConnection == null)
        {
            return;
        }
        Connection otherConnection = mTargetConnection;
        otherConnection.disconnectInternal();
        disconnectInternal();
    }

    /**
	 * Returns the block that this connection connects to.
	 * @return The connected block or null if the connection is not connected to a block.
	 */
	public Block getTargetBlock() {
		return mTargetConnection == null ? null : mTargetConnection.getBlock ();
	}
	

	public Block getShadowBlock() {
        return mTargetShadowConnection == null ? null : mTargetShadowConnection.getBlock();
    }

	/**
	 * Returns connection type.
	 * @return Enum representing the type of the connection.
	 */
	public int getType () {
		return mConnectionType;
	}
	
	/**
	 * Returns the block that this is connected to.
	 * @return The block that this connection or the input that owns this connection
	 * belongs to or null if no block that this connection connects to exists.
	 */
	public Block getBlock () {
		return mBlock;
	}
	
	public void setBlock(Block block) {
		mBlock = block;
	}
	
	public Connection getTargetConnection() {
		return mTargetConnection;
	}

    public void setDragMode(bool dragMode)
    {
        mInDragMode = dragMode;
    }
    public bool inDragMode()
    {
        return mInDragMode;
    }


    public void setInput(Inputs input) {
        Debug.Log("ZZZZZZZZZZZZZZZZZZZZ11111111111111");
        mInput = input;
    }


    public void setPosition(float x, float y)
    {
        mPosition.x = x;
        mPosition.y = y;

    }
  /**
	 * Calculates the 2d distance between this connection and another connection.
	 * @param otherConnection The other connection to calculate the distance to.
	 * @return The distance between connections.
	 */
	public double distanceFrom(Connection other) {
	    
		float xDiff = mPosition.x - other.getPosition().x;
		float yDiff = mPosition.y - other.getPosition().y;
        
            return Math.Sqrt(xDiff * xDiff + yDiff * yDiff);
}

/**
	 * Gets the connection's location on the screen
	 * @return
	 */
	 public WorkspacePoint getPosition ()
    {
                return mPosition;
        }

  /**
	 * Returns an enum describing the difference between the current state of the
	 * connections and the proposed state of the connections.
	 * @param target Connection to check compatibility with.
	 * @return Enum describing the state of the connection.
	 */
	public int canConnectWithReason(Connection target) {
		return canConnectWithReason (target, false);
	}
	
   
    int canConnectWithReason(Connection target,
        bool ignoreDisconnect) {
            if (target == null || target.getBlock() == null) //Wrong Connection.
            {
                return REASON_TARGET_NULL;
            }
            else if (getBlock() != null && target.getBlock() == getBlock())
            {
                return REASON_SELF_CONNECTION;
            }
            else if (target.getType() != OPPOSITE_TYPES[
                    mConnectionType])
            {
                Debug.Log("target type is " + target.getType() + ":" + OPPOSITE_TYPES[mConnectionType] + ":" + mConnectionType);
                    // Type mismatch.
                    return REASON_WRONG_TYPE;
            }
            else if (!ignoreDisconnect && mTargetConnection != null)
            {
                    return REASON_MUST_DISCONNECT;
            }
            else if (!checksMatch(target))
            {
                return REASON_CHECKS_FAILED;
            }
            return CAN_CONNECT;
    }

  /**
	 * Check that the checks for the two connections match.
	 * @param target Connection to compare against.
	 * @return True if both connection have a matching check, false otherwise.
	 */
	 bool checksMatch (Connection target) {
        if (mConnectionChecks == null|| target.mConnectionChecks == null) {
            // One or both sides are promiscuous enough that checks aren't needed.
            return true;
        }
        for (int i = 0; i < mConnectionChecks.Length; i++) {
            for (int j = 0; j < target.mConnectionChecks.Length; j++) {
               
                if (string.Equals(mConnectionChecks[i],target.mConnectionChecks[j])) {
                    return true;
                }
            }
        }
        return false;
    }

}
