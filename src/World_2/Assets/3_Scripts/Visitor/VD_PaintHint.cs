using UnityEngine;

// This class is used to display projections behind the wood planks. 
public class VD_PaintHint : VD_Paint 
{
	// How faster do the hints dissapear, should be a little bit faster, so it doesn't block the view on the level so much!
	public float hintDecreaseFactor = 0.3f;

	// We're using extra wait size instead of having a timer here, so it could be changed size later if needed.
	public float extraWaitSize = 0.5f; 

	// The base class doesn't prepare our vertexies to do anything when it's finished. In here we make them invisible in the depth buffer.
	protected override void OnRecentVertexFinished(int vertexWhichFinished)
	{
		// vertexWhichFinished is the first of a quad's four vertices; they are pushed to
		// removedBrushZ instead of removed, so other quads' indices stay valid.
		verticesList[vertexWhichFinished] = new Vector3(verticesList[vertexWhichFinished].x, verticesList[vertexWhichFinished].y, brushManager.removedBrushZ);
		verticesList[vertexWhichFinished + 1] = new Vector3(verticesList[vertexWhichFinished + 1].x, verticesList[vertexWhichFinished + 1].y, brushManager.removedBrushZ);
		verticesList[vertexWhichFinished + 2] = new Vector3(verticesList[vertexWhichFinished + 2].x, verticesList[vertexWhichFinished + 2].y, brushManager.removedBrushZ);
		verticesList[vertexWhichFinished + 3] = new Vector3(verticesList[vertexWhichFinished + 3].x, verticesList[vertexWhichFinished + 3].y, brushManager.removedBrushZ);
		
		removedVerticesCount += 4;
		erasedAPainting = true;
		
		// Once every vertex has been pushed away, the whole geometry is cleared instead of
		// uploaded again.
		if (removedVerticesCount < verticesList.Count)
		{
			m.sharedMesh.vertices = verticesList.ToArray();
		}
		else
		{
			ClearGeometry();
		}
	}
	
	// Overwrite the function to increase the extra size with some extra size, like a inflation so it's visible for more seconds.
	protected override void SetExtraSize(Vector2 extraSize)
	{
		// With brushWidth 10 and extraWaitSize 0.5, the x extra size grows by 10 × 0.5 × 0.5 =
		// 2.5.
		recentVerticesExtraSize.Add(extraSize + new Vector2(brushManager.brushWidth * 0.5f * extraWaitSize, brushManager.brushHeight * 0.5f * extraWaitSize)); 
	}

	// We want to decrease hints faster, this is an adjustable number, because decreasing hints don't depend on the brush size, so they're supposed to be faster.
	protected override float GetDecreaseSpeed() 
	{
		// With recentAddedDecreaseSpeed 1.0, hints use 0.3.
		return brushManager.recentAddedDecreaseSpeed * hintDecreaseFactor;
	}
}
