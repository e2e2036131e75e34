/*
 * Axis-aligned rectangle in the XY plane, stored both as four bounds and as precomputed corners,
 * center, width and height. The constructor and AddQuadToTotalArea keep these values consistent.
 * Most queries take displacements that shift this quad and the other one before comparing, and
 * borders that widen this quad, so callers can test moved positions without building new quads.
 * Corners always have z 0, while center keeps its own z.
 */
using UnityEngine;

public struct VD_Quad
{
  	public float topBound;
 	public float bottomBound;
 	public float leftBound;
 	public float rightBound;
 	
 	public Vector3 bottomLeft;
 	public Vector3 topLeft;
 	public Vector3 bottomRight;
 	public Vector3 topRight;
 	public Vector3 center;

 	public float width;
 	public float height;
 	
 	/// <summary>
 	/// False for default(VD_Quad) and for NotInitialized; true for any quad built with the
 	/// constructor.
 	/// </summary>
 	private bool isInitialized;
 	
 	public VD_Quad(Vector3 center, float width, float height) 
 	{
        this.center = center;
        this.width = width;
        this.height = height;
        // For example, center (2, 3), width 4 and height 2 give left 0, right 4, bottom 2 and top
        // 4.
        this.topBound = center.y + height * 0.5f;
        this.bottomBound = center.y - height * 0.5f;
        this.leftBound = center.x - width * 0.5f;
        this.rightBound = center.x + width * 0.5f;
        this.bottomLeft = new Vector3(leftBound, bottomBound, 0f);
        this.topLeft = new Vector3(leftBound, topBound, 0f);
        this.bottomRight = new Vector3(rightBound, bottomBound, 0f);
        this.topRight = new Vector3(rightBound, topBound, 0f);
        isInitialized = true;
	}
 	
	/// <summary>
	/// Returns a zero-sized quad at the origin marked uninitialized; the setter discards any value
	/// assigned.
	/// </summary>
	public static VD_Quad NotInitialized
	{
	  	get
	  	{
		  	VD_Quad quad = new VD_Quad(Vector3.zero, 0f, 0f);
			quad.isInitialized = false;
			return quad;	
	  	}
	  	set
	  	{
	  	}
	} 	
 			
	public bool IsInitialized()
	{
		return isInitialized;
	}
	
	/// <summary>
	/// Grows this quad to the bounding box of itself and otherQuad and rebuilds the corners, center
	/// and size, keeping center.z. Neither initialized flag is checked, so growing a NotInitialized
	/// quad also takes in the origin. Because this is a struct, calling it on a copy changes only
	/// the copy.
	/// </summary>
	public void AddQuadToTotalArea(VD_Quad otherQuad) 
	{
        topBound = Mathf.Max(topBound, otherQuad.topBound);
        bottomBound = Mathf.Min(bottomBound, otherQuad.bottomBound);
        leftBound = Mathf.Min(leftBound, otherQuad.leftBound);
        rightBound = Mathf.Max(rightBound, otherQuad.rightBound);
        bottomLeft = new Vector3(leftBound, bottomBound, 0f);
        topLeft = new Vector3(leftBound, topBound, 0f);
        bottomRight = new Vector3(rightBound, bottomBound, 0f);
        topRight = new Vector3(rightBound, topBound, 0f);
        center = new Vector3((leftBound + rightBound) * 0.5f, (topBound + bottomBound) * 0.5f, center.z);
        width = rightBound - leftBound;
        height = topBound - bottomBound;
    }
    
    /// <summary>
    /// Returns the signed overlap on each axis as a fraction of this quad's size, with each axis
    /// tested on its own. For example, this quad spans x 0..2 and the other spans 1.5..3.5: this
    /// center 1 is left of 2.5 and right 2 &gt; 1.5, so x = 0.5 / 2 = 0.25. The sign is positive
    /// when this quad lies left of or below the other and negative when it lies right or above.
    /// Separated or equally centered axes give 0, and a zero width or height gives infinity or NaN.
    /// </summary>
    public Vector2 GetRelativeOverlap(VD_Quad otherQuad, Vector3 displacement1, Vector3 displacement2) 
    {
        float newLeftBound = leftBound + displacement1.x;
        float newRightBound = rightBound + displacement1.x;
        float newTopBound = topBound + displacement1.y;
        float newBottomBound = bottomBound + displacement1.y;
        Vector3 newCenter = center + displacement1;
        
        float otherNewLeftBound = otherQuad.leftBound + displacement2.x;
        float otherNewRightBound = otherQuad.rightBound + displacement2.x;
        float otherNewTopBound = otherQuad.topBound + displacement2.y;
        float otherNewBottomBound = otherQuad.bottomBound + displacement2.y;
        Vector3 otherNewCenter = otherQuad.center + displacement2;
        
        Vector2 overlap = Vector2.zero;
        if (newLeftBound < otherNewRightBound && newCenter.x > otherNewCenter.x)
            overlap.x = newLeftBound - otherNewRightBound;
        else if (newRightBound > otherNewLeftBound && newCenter.x < otherNewCenter.x)
            overlap.x = newRightBound - otherNewLeftBound;
        if (newBottomBound < otherNewTopBound && newCenter.y > otherNewCenter.y)
            overlap.y = newBottomBound - otherNewTopBound;
        else if (newTopBound > otherNewBottomBound && newCenter.y < otherNewCenter.y)
            overlap.y = newTopBound - otherNewBottomBound;
        
        overlap = new Vector2(overlap.x / width,overlap.y / height);  
        
        return overlap;
    }
    
	public bool OverlapsY(VD_Quad otherQuad, float bordersX, float bordersY, Vector3 displacement1, Vector3 displacement2)
    {
        // Compares only the vertical ranges; touching edges count as overlap.
        return (bottomBound - bordersY + displacement1.y <= otherQuad.topBound + displacement2.y && topBound + bordersY + displacement1.y >= otherQuad.bottomBound + displacement2.y);
    }
    
	public bool OverlapsX(VD_Quad otherQuad, float bordersX, float bordersY, Vector3 displacement1, Vector3 displacement2)
    {
        // Compares only the horizontal ranges; touching edges count as overlap.
        return (rightBound + bordersX + displacement1.x >= otherQuad.leftBound + displacement2.x && leftBound - bordersX + displacement1.x <= otherQuad.rightBound + displacement2.x);
    }
    
    public bool Overlaps(VD_Quad otherQuad) 
    {
        return Overlaps (otherQuad, 0f, 0f, Vector3.zero, Vector3.zero);
    }
    
    public bool Overlaps(VD_Quad otherQuad, float bordersX, float bordersY, Vector3 displacement1, Vector3 displacement2) 
    {
        // Touching edges count; borders widen this quad on each side, so bordersX 1 adds 2 to its
        // width.
        return (rightBound + bordersX + displacement1.x >= otherQuad.leftBound + displacement2.x && leftBound - bordersX + displacement1.x <= otherQuad.rightBound + displacement2.x && bottomBound - bordersY + displacement1.y <= otherQuad.topBound + displacement2.y && topBound + bordersY + displacement1.y >= otherQuad.bottomBound + displacement2.y);
    }
        
    public bool Overlaps(VD_Quad otherQuad, float bordersX, float bordersY)
    {
        return (rightBound + bordersX >= otherQuad.leftBound && leftBound - bordersX <= otherQuad.rightBound && bottomBound - bordersY <= otherQuad.topBound && topBound + bordersY >= otherQuad.bottomBound);
    }
    
    public bool Overlaps(Bounds otherQuad, float bordersX, float bordersY)
    {
        // Same test against a Unity Bounds, written as not separated; touching counts and z is
        // ignored.
        return (!(rightBound + bordersX < otherQuad.min.x || leftBound - bordersX > otherQuad.max.x || bottomBound - bordersY > otherQuad.max.y || topBound + bordersY < otherQuad.min.y));
    }
    
    public bool CompleteOverlaps(VD_Quad otherQuad, Vector3 displacement1, Vector3 displacement2)
    {
         // True if either quad, after displacement, lies fully inside the other, edges included;
         // two equal quads count.
         return (
             (rightBound + displacement1.x <= otherQuad.rightBound + displacement2.x && leftBound + displacement1.x >= otherQuad.leftBound + displacement2.x &&
              topBound + displacement1.y <= otherQuad.topBound + displacement2.y && bottomBound + displacement1.y >= otherQuad.bottomBound + displacement2.y)
             ||
             (otherQuad.rightBound + displacement2.x <= rightBound + displacement1.x && otherQuad.leftBound + displacement2.x  >= leftBound + displacement1.x
             	 && otherQuad.topBound + displacement2.y <= topBound + displacement1.y && otherQuad.bottomBound  + displacement2.y >= bottomBound + displacement1.y)
        );
    }
    
    public bool IsPointInsideQuad(Vector3 point, Vector3 quadDisplacement)
    {
        return IsPointInsideQuad(new Vector2(point.x, point.y),new Vector2(quadDisplacement.x,quadDisplacement.y));
    }
    
    public bool IsPointInsideQuad(Vector2 point, Vector2 quadDisplacement)
    {
        // Edges count as inside; the displacement shifts only the quad, not the point.
        return (topBound + quadDisplacement.y >= point.y && bottomBound + quadDisplacement.y <= point.y && leftBound + quadDisplacement.x <= point.x && rightBound + quadDisplacement.x >= point.x );
    }
    
    public bool IsPointInsideQuad(Vector2 point, Vector2 quadDisplacement, ref Vector2 relativeHitPosition)
    {
        // Filled even when the point is outside, so a value below 0 or above 1 means outside; for
        // example, left 0, width 4 and point x 1 give 0.25.
        relativeHitPosition.x = ((point.x - (leftBound+quadDisplacement.x)) / width);
        relativeHitPosition.y = ((point.y - (bottomBound+quadDisplacement.y)) / height);
        
        return ( IsPointInsideQuad(point, quadDisplacement));
    }
    
	public bool IsPointInsideQuad(Vector3 point)
    {
        return IsPointInsideQuad(new Vector2(point.x, point.y));
    }
    
    public bool IsPointInsideQuad(Vector2 point)
    {
        return (topBound >= point.y && bottomBound <= point.y && leftBound <= point.x && rightBound >= point.x );
    }
    
    public bool IsPointInsideQuad(Vector2 point, float bordersX, float bordersY)
    {
        // Borders widen the quad on each side before the test.
        return (topBound + bordersY>= point.y && bottomBound - bordersY <= point.y && leftBound - bordersX <= point.x && rightBound + bordersX >= point.x );
    }
    
    public bool IsPointInsideQuad(Vector2 point, ref Vector2 relativeHitPosition)
    {
        relativeHitPosition.x = ((point.x - leftBound) / width);
        relativeHitPosition.y = ((point.y - bottomBound) / height);
        return ( IsPointInsideQuad(point)); 
    }
    
    public Vector3 GetBottomCenterPosition()
    {
        // Uses center.z, unlike the corner getters, whose z is 0.
        return new Vector3(center.x, bottomBound, center.z);
    }
    
    public Vector3 GetTopCenterPosition()
    {
        return new Vector3(center.x, topBound, center.z);
    }
    
    public Vector3 GetTopLeftPosition()
    {
        return topLeft;
    }
    
    public Vector3 GetTopRightPosition()
    {
        return topRight;
    }
    
    public Vector3 GetBottomLeftPosition()
    {
        return bottomLeft;
    }
    
    public Vector3 GetBottomRightPosition()
    {
        return bottomRight;
    }
    
    public Vector3 GetCenterPosition()
    {
        return center;
    }
    
    public Vector3 GetCenterLeftPosition()
    {
        return new Vector3(leftBound, center.y, center.z);
    }
    
        public Vector3 GetCenterRightPosition()
    {
        return new Vector3(rightBound, center.y, center.z);
    }
    
    public Vector2 GetRandomPointInsideQuad()
    {
        // Offsets are taken from the stored bottomLeft corner; float Random.Range can return
        // either end, so points on the edges are possible.
        float randomWidth = Random.Range(0f,width);
        float randomHeight = Random.Range(0f,height);
        return new Vector2(bottomLeft.x + randomWidth, bottomLeft.y + randomHeight);
    }
    
    public Vector3 GetRandomPointInsideQuad3()
    {
        float randomWidth = Random.Range(0f,width);
        float randomHeight = Random.Range(0f,height);
        // Depth ignores the quad's own z and is drawn from -10 to 10.
        float randomDepth = Random.Range(-10f,10f);
        Vector3 pos = new Vector3(bottomLeft.x + randomWidth, bottomLeft.y + randomHeight, randomDepth);
        return pos;
    }
}
