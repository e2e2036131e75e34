using System;
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// This class manages the patrol movement.
/// </summary>
public class VD_Patrol: MonoBehaviour
{
	/// <summary>
	/// The nodes list.
	/// </summary>
	public List<VD_Node> Nodes;

    private int currentNode;
    private bool lostTrajectory = false;
    private int cantchange = 10;

    /// <summary>
    /// Resets this instance.
    /// </summary>
    public void Reset()
    {
        // Reset restarts at node 0 without looking at the current position.
        this.SetFirstNode();
        this.lostTrajectory = false;
    }
    /// <summary>
    /// Gets the direction from position.
    /// </summary>
    /// <returns>
    /// The direction.
    /// </returns>
    /// <param name='pos'>
    /// Position
    /// </param>
    /// <param name='isLookingRight'>
    /// Is looking right.
    /// </param>
    public MoveDirection FGetDirectionFromPosition(Vector3 pos,bool isLookingRight)
    {
        if (!this.lostTrajectory)
        {
            // A node counts as reached within 3 units either side on x; y is ignored.
            if (pos.x + 3.0f > this.Nodes[this.currentNode].transform.position.x
                && pos.x - 3.0f < this.Nodes[this.currentNode].transform.position.x)
            {
              this.SetNextNode();
              this.cantchange = 10;
            }
            if (this.cantchange > 0)
            {
                this.cantchange--;
            }

            // Direction is chosen from x alone.
            if (this.Nodes[this.currentNode].transform.position.x > pos.x)
            {
                return MoveDirection.Right;
            }
            else
            {
                return MoveDirection.Left;
            }
        }
        else
        {
            // With the trajectory lost, the patroller keeps its current facing.
            if (isLookingRight)
            {
                return MoveDirection.Right;
            }
            else
            {
                return MoveDirection.Left;
            }
        }
    }
    /// <summary>
    /// Sets the first node.
    /// </summary>
    private void SetFirstNode()
    {
        this.currentNode = 0;
    }
    /// <summary>
    /// Sets the next node.
    /// </summary>
    private void SetNextNode()
    {
        this.currentNode++;
        // Moving past the last node wraps to 0. Nodes must not be empty, or the indexing above
        // fails.
        if (this.currentNode > (this.Nodes.Count)-1)
        {
            this.currentNode = 0;
        } 
    }
    /// <summary>
    /// Gets the node.
    /// </summary>
    /// <returns>
    /// The node.
    /// </returns>
    public int GetNode()
    {
        return this.currentNode;
    }
    /// <summary>
    /// Sets the node.
    /// </summary>
    /// <param name='currentPosition'>
    /// Current position.
    /// </param>
    /// <param name='isLookingRight'>
    /// Is looking right.
    /// </param>
    public void SetNodeWithCurrentDirection(Vector3 currentPosition,bool isLookingRight)
    {
        int i;
        bool found = false;
        if (isLookingRight)
        {
            // Picks the first node in list order that lies ahead in the facing direction, not the
            // nearest one.
            for (i = 0; i < this.Nodes.Count && !found; i++)
            {
                if (currentPosition.x < this.Nodes[i].transform.position.x)
                {
                    this.currentNode = i;
                    found = true;
                }
            }
        }
        else if (!isLookingRight)
        {
            for (i = 0; i < this.Nodes.Count && !found; i++)
            {
              
                if (currentPosition.x > this.Nodes[i].transform.position.x)
                {
                    this.currentNode = i;
                    found = true;
                }
            }
        }
        // The trajectory counts as lost when no node lies ahead.
        this.lostTrajectory = !found;
    }

}
