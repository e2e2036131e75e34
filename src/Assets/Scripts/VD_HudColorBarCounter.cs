/*
 * Turns the color bar into a gauge of remaining paint. Initialize caches, for each of six colors,
 * the vertex extents of a touched mesh and the UV rectangles of its touched and untouched
 * variants. SetRemainingPainting rebuilds one quad on a private mesh, cutting its height and its V
 * range by the remaining fraction so the texture is cropped, not squashed. It also moves the
 * position offset so the shorter bar stays in place. SetTextureCounter switches between the
 * touched and untouched UV sets and reads the fraction from the brush manager; Black always counts
 * as full.
 */
using UnityEngine;
using System.Collections.Generic;

public class VD_HudColorBarCounter : VD_HudColorBar {
	
	/// <summary>
	/// These offsets replace the defaults whenever the Black counter is shown.
	/// </summary>
	public float eraserPositionOffsetY = 6.25f;
	public float eraserPositionOffsetX = 6.25f;
	
	/// <summary>
	/// Reused buffers, cleared before each rebuild.
	/// </summary>
	List<Vector3> verticesList;
	List<Vector2> uvList;
	List<int> triangleList;
	
	MeshFilter m;
	
	public Mesh redTextureTouched;
	public Mesh blueTextureTouched;
	public Mesh greenTextureTouched;
	public Mesh blackTextureTouched;
	public Mesh brownTextureTouched;
	public Mesh yellowTextureTouched;
	
	public Mesh redTextureUntouched;
	public Mesh blueTextureUntouched;
	public Mesh greenTextureUntouched;
	public Mesh blackTextureUntouched;
	public Mesh brownTextureUntouched;
	public Mesh yellowTextureUntouched;
	
	/// <summary>
	/// Chooses which UV set SetRemainingPainting uses.
	/// </summary>
	private bool isTouchedMeshActive;
	private VD_HudElementTextured noMorePaintingsTexture;
	private float defaultPositionOffsetY;
	private float defaultPositionOffsetX;
	
	/// <summary>
	/// Cached geometry per color; the untouched mesh contributes only its UVs, so both variants
	/// share the touched mesh's size.
	/// </summary>
	private class ColorBarminInfo
	{
		public float minVertexX;
		public float minVertexY;
		public float meshHeight;
		public float meshWidth;
		public float minCoordUt;
		public float minCoordVt;
		public float texCoordsHeightt;
		public float texCoordsWidtht;
		public float minCoordUu;
		public float minCoordVu;
		public float texCoordsHeightu;
		public float texCoordsWidthu;
		public void InitializeMeshAndInfo(Mesh touchedMesh,Mesh untouchedMesh)
		{
			
			
			// U starts at uv[0].x and V at uv[1].y, with sizes taken as absolute differences: uv0
			// (0.2, 0.6) and uv1 (0.4, 0.1) give U 0.2, width 0.2, V 0.1, height 0.5.
			minCoordUt = touchedMesh.uv[0].x;
			texCoordsWidtht = Mathf.Abs(touchedMesh.uv[1].x - touchedMesh.uv[0].x);
			minCoordVt = touchedMesh.uv[1].y;
			texCoordsHeightt = Mathf.Abs(touchedMesh.uv[0].y - touchedMesh.uv[1].y);
			
			minCoordUu = untouchedMesh.uv[0].x;
			texCoordsWidthu = Mathf.Abs(untouchedMesh.uv[1].x - untouchedMesh.uv[0].x);
			minCoordVu = untouchedMesh.uv[1].y;
			texCoordsHeightu = Mathf.Abs(untouchedMesh.uv[0].y - untouchedMesh.uv[1].y);
			
			
			// Width comes from vertices 1 and 2 and height from vertices 1 and 0; the minimum is
			// minus half of each, so the quad is centered on the origin.
			meshWidth = Mathf.Abs(touchedMesh.vertices[1].x - touchedMesh.vertices[2].x);
			minVertexX = -meshWidth * 0.5f;
			
			
			
			meshHeight = Mathf.Abs(touchedMesh.vertices[1].y - touchedMesh.vertices[0].y);
			minVertexY = -meshHeight * 0.5f;
		}
	}
	
	/// <summary>
	/// Holds only the six colors added in Initialize; any other TerrainColor makes the lookup throw
	/// KeyNotFoundException.
	/// </summary>
	private Dictionary<TerrainColor, ColorBarminInfo> colorMeshes;
	
	
	public override void Initialize() {
		//Initilize variables ======
		Mesh temporalMesh = new Mesh();
		
		// A fresh mesh is assigned so the rebuilds never change the assigned Mesh assets.
		m = GetComponent <MeshFilter>();
		m.sharedMesh = temporalMesh;
		
		verticesList = new List<Vector3>();
		uvList = new List<Vector2>();
		triangleList = new List<int>();		
		
		colorMeshes= new Dictionary<TerrainColor, ColorBarminInfo>();
		
		ColorBarminInfo redCounter = new ColorBarminInfo();
		redCounter.InitializeMeshAndInfo(redTextureTouched, redTextureUntouched);
		colorMeshes.Add(TerrainColor.Red, redCounter);
		
		ColorBarminInfo blueCounter = new ColorBarminInfo();
		blueCounter.InitializeMeshAndInfo(blueTextureTouched, blueTextureUntouched);
		colorMeshes.Add(TerrainColor.Blue, blueCounter);
		
		ColorBarminInfo greenCounter = new ColorBarminInfo();
		greenCounter.InitializeMeshAndInfo(greenTextureTouched, greenTextureUntouched);
		colorMeshes.Add(TerrainColor.Green, greenCounter);
		
		ColorBarminInfo yellowCounter = new ColorBarminInfo();
		yellowCounter.InitializeMeshAndInfo(yellowTextureTouched, yellowTextureUntouched);
		colorMeshes.Add(TerrainColor.Yellow, yellowCounter);
		
		ColorBarminInfo blackCounter = new ColorBarminInfo();
		blackCounter.InitializeMeshAndInfo(blackTextureTouched, blackTextureUntouched);
		colorMeshes.Add(TerrainColor.Black, blackCounter);
		
		ColorBarminInfo brownCounter = new ColorBarminInfo();
		brownCounter.InitializeMeshAndInfo(brownTextureTouched, brownTextureUntouched);
		colorMeshes.Add(TerrainColor.Brown, brownCounter);
		
		// The inspector offsets are saved so non-Black colors can return to them after the eraser
		// offsets were used.
		defaultPositionOffsetY = positionOffsetY;
		defaultPositionOffsetX = positionOffsetX;
		base.Initialize();
		// Starts with a full bar for the palette's chosen color.
		SetRemainingPainting(hudPalette.choosenColor, 1);
	}
	public void SetRemainingPainting(TerrainColor color, float percRemainingPainting) {
		// Nothing happens until the element is in the hud manager.
		if(isAddedToHudManager) {	
			if(isTouchedMeshActive)
				UpdateRemainingPainting(color,colorMeshes[color].minVertexX,colorMeshes[color].minVertexY,colorMeshes[color].meshHeight,colorMeshes[color].meshWidth,colorMeshes[color].minCoordUt,colorMeshes[color].minCoordVt,colorMeshes[color].texCoordsHeightt,colorMeshes[color].texCoordsWidtht, percRemainingPainting);
			else
				UpdateRemainingPainting(color,colorMeshes[color].minVertexX,colorMeshes[color].minVertexY,colorMeshes[color].meshHeight,colorMeshes[color].meshWidth,colorMeshes[color].minCoordUu,colorMeshes[color].minCoordVu,colorMeshes[color].texCoordsHeightu,colorMeshes[color].texCoordsWidthu, percRemainingPainting);
		}
	}
	
	protected void UpdateRemainingPainting(TerrainColor color, float minVertexX, float minVertexY, float meshHeight, float meshWidth, float minCoordU, float minCoordV, float texCoordsHeight, float texCoordsWidth, float percRemainingPainting) {
		Mesh temporalMesh = m.sharedMesh;
		
		if(hudPalette != null) {
			// Clamped so the quad never grows past the full mesh or turns inside out.
			percRemainingPainting = Mathf.Clamp01(percRemainingPainting);
			
			//Borrar 
			verticesList.Clear();
			uvList.Clear();
			triangleList.Clear();
			
			#region Quad
			//VERTICES
			
			verticesList.Add(new Vector3(minVertexX,minVertexY));
			// The bottom edge stays fixed and the top sits at minY + height*perc: height 10 and
			// perc 0.3 put it at -5 + 3 = -2.
			verticesList.Add(new Vector3(minVertexX + meshWidth, minVertexY, 0));
			
			verticesList.Add(new Vector3(minVertexX + meshWidth, minVertexY + meshHeight * percRemainingPainting, 0));
			verticesList.Add(new Vector3(minVertexX, minVertexY + meshHeight * percRemainingPainting, 0));
			
			
			//UV's
			uvList.Add(new Vector2(minCoordU,minCoordV));
			uvList.Add(new Vector2(minCoordU + texCoordsWidth, minCoordV));
			
			// V is cut by the same fraction, so the visible part of the texture is cropped to
			// match.
			uvList.Add(new Vector2(minCoordU + texCoordsWidth,minCoordV + texCoordsHeight * percRemainingPainting));
			uvList.Add(new Vector2(minCoordU, minCoordV + texCoordsHeight * percRemainingPainting));
			
			//TRIANGULOS
			triangleList.Add(0);
			triangleList.Add(1);
			triangleList.Add(3);
			
			triangleList.Add(2);
			triangleList.Add(3);
			triangleList.Add(1);
			#endregion
			
			//ADD
			temporalMesh.vertices = verticesList.ToArray();
			temporalMesh.uv = uvList.ToArray();
			temporalMesh.triangles = triangleList.ToArray();
			temporalMesh.Optimize();
			
			temporalMesh.RecalculateBounds();
			
			// As the quad shortens, its center drops by meshHeight*(1-perc)/2, and this term adds
			// the same amount: height 10 and perc 0.3 add 3.5.
			if(color == TerrainColor.Black) {
				positionOffsetX = eraserPositionOffsetX;
				positionOffsetY = eraserPositionOffsetY + meshHeight * (1.0f - percRemainingPainting) * 0.5f;
			}
			else {
				positionOffsetX = defaultPositionOffsetX;
				positionOffsetY = defaultPositionOffsetY + meshHeight * (1.0f - percRemainingPainting) * 0.5f;
			}
			
			// Dimensions are recomputed from the trimmed mesh.
			meshDimensions = CalculateMeshDimensions();
		}
		
	}
	private float GetRemainingPerc(TerrainColor color) {
		float rsp;
		// The Black counter always reads as full instead of asking the brush manager.
		if(color != TerrainColor.Black) {
			rsp = brushManager.GetRemainingPaintingPercentage();
		}
		else {
			rsp = 1.0f;
		}
		return rsp;
	}
	public void SetTextureCounter (TerrainColor color, bool touched, bool forceUpdate){
		if(touched) {
			// The quad is rebuilt only when the touched state flips or forceUpdate is set.
			if(!isTouchedMeshActive || forceUpdate) {
				isTouchedMeshActive = true;
				SetRemainingPainting(color, GetRemainingPerc(color));
			}
		}
		else if(!touched) {
			if(isTouchedMeshActive || forceUpdate) {
				isTouchedMeshActive = false;
				SetRemainingPainting(color, GetRemainingPerc(color));
			}
		}
	}
}
