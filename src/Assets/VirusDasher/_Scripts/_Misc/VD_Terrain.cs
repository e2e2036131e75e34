using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class VD_Terrain : MonoBehaviour{
	
	/// <summary>
	/// World rectangle of this terrain, built in Initialize from position and localScale; used for
	/// point-to-pixel mapping, bound comparisons with neighbours and as the whole-terrain repaint
	/// area.
	/// </summary>
	[NonSerialized] public VD_Quad quad;
	/// <summary>
	/// Adjacent terrains appended by AddConnection with no duplicate check;
	/// CalculateProperTerrainPositions searches them in list order and the nearest-terrain walk
	/// expands through them.
	/// </summary>
	[NonSerialized] public List<VD_Terrain> terrainConnections= new List<VD_Terrain>();
	/// <summary>
	/// Stays null until PrecalculateNearestTerrains fills it.
	/// </summary>
	[NonSerialized] public List<VD_Terrain> nearestTerrains;
	
	/// <summary>
	/// Located by object name in Initialize; while one of its elements is pressed, PaintTouch
	/// paints even without pointer movement.
	/// </summary>
	private VD_HudTerrainPainter hudTerrainPainter;
	
	/// <summary>
	/// Starts at -1; PaintBrush compares it with the id of a remapped position's reader to tell
	/// whether a stroke crossed into another terrain.
	/// </summary>
	[NonSerialized] public int id=-1;
	
	/// <summary>
	/// Holds the pixel colours and run lists; most paint and collision methods dereference it
	/// without a null check, so it must be assigned (in the inspector or via SetTextureReader)
	/// before those are called.
	/// </summary>
	public TerrainTextureReader terrainReader;
	
	protected VD_BrushManager brushManager;
	protected VD_PhysicsManager physicsManager;
	protected VD_ScreenManager screenManager;
	protected VD_GameWorldManager gameWorldManager;
	
	[NonSerialized]
	protected VD_TerrainPainter terrainPainter;
	
	/// <summary>
	/// Pixels per world unit, the reciprocal of terrainPixelToWorldFactor; e.g. a scale of 10 over
	/// a 512-pixel texture gives 51.2.
	/// </summary>
	[NonSerialized] public Vector2 worldToTerrainPixelFactor;
	/// <summary>
	/// World units per pixel, localScale divided by texture size; with scale 10 and 512 pixels that
	/// is about 0.0195.
	/// </summary>
	[NonSerialized] public Vector2 terrainPixelToWorldFactor;
	public float debugDisplacement=1.88f;
	
	public float updateDebugTime= 5;
	
	private float lastframeTime;
	
	/// <summary>
	/// Pixel passed to the last PaintTouch that painted; it is the start of the next line segment
	/// and the reference for detecting movement.
	/// </summary>
	private int lastX;
	private int lastY;
	
	/// <summary>
	/// Last pixel where a stroke touched a paintable zone; PaintTouch requires moving more than
	/// minPaintDisplacement away from it before painting again.
	/// </summary>
	private int lastPaintableX;
	private int lastPaintableY;
	
	private bool paintedLastFrame;
	
	protected float elapsedTimeSinceLastDebugUpdate;
	
	/// <summary>
	/// Raised whenever physics pixels or painted graphics change.
	/// </summary>
	protected bool terrainModifiedSinceLastDebugUpdate;
	
	private bool startRead=false;
	private bool completeRead=false;
	
	//Variable usada para que solucionar un problema extraño que si no, no se podia solucionar. Si se repinta mucho a la vez, a veces se provocan segurfallos
	//al no poder acceder a memoria que está ocupada repintando. Solución, cuando VD_Logic le da la orden de repintar una quad, en ese caso se crea
	//una partícula y en VD_PaintBackgorund se delega la orden a VD_Terrain, para que implemente VD_TerrainPainter directamente y podamos hacer
	//pausas entre repintados y partículas. La cuestión es que entre pausa y pausa, si otro terreno, se repinta, aún se provocaba el error. Así que con esta
	//variable después de repintar una quad, se comprueba a cuantos pixeles se ha repintado. Con un primer repintado a muchos pixeles, ya no permitiriamos repintar
	//más durante el resto del mismo frame.
	protected int removedPaintsThisFrame;
	
	/// <summary>
	/// The material's main texture, captured in Initialize; its size sets the pixel scale factors.
	/// </summary>
	private Texture2D physicsTexture;
	
	private bool isDebuggingPhysics;
	
	/// <summary>
	/// Passed by reference to the painter's remove calls, which may update it; PaintTouch and the
	/// two-argument RepaintAll then use it as the area to repaint after erasing.
	/// </summary>
	private VD_Quad totalRemovePaintQuad;
	
	/// <summary>
	/// Set true by PaintTouch when a stroke begins and cleared after the first eraser stamp, so
	/// only that stamp's RemovePaints call receives true.
	/// </summary>
	private bool firstRemovePaintThisFrame;
	
	private bool hasFinishedRemovingAllPaintings=true;
	
	/// <summary>
	/// Set by PaintTouch when a brown stroke changed pixels; Update moves it into
	/// hasPaintedBrownLastFrame and clears it, so HasPaintedBrownLastFrame reports the previous
	/// frame.
	/// </summary>
	private bool hasPaintedBrown=false;
	private bool hasPaintedBrownLastFrame=false;
	
	/// <summary>
	/// Becomes true when PaintBrush changes physics pixels; RemovePaintings and
	/// RemovePaintingsOutside return at once while it is false, and DeletePaintings restores
	/// colours only when it is true unless forced.
	/// </summary>
	private bool hasBeenPainted=false;
	
	
	public List<VD_Terrain> GetNearestTerrains(){
		return nearestTerrains;
	}
	
	public bool GetIfPaintedLastFrame(){
		return paintedLastFrame;
	}
	
	public bool DebuggingPhysics(){
		return isDebuggingPhysics;
	}
	
	public bool HasPaintedBrownLastFrame(){
		return hasPaintedBrownLastFrame;
	}
	
	/// <summary>
	/// Forces a full colour restore only when gameWorldManager is set, meaning Initialize has run;
	/// the flag is cleared here too so it also resets when there is no reader.
	/// </summary>
	public void PreReset(){
		DeletePaintings(gameWorldManager!=null);
		hasBeenPainted=false;
	}
	
	/// <summary>
	/// Clears both brown flags so the next round starts with no brown paint reported.
	/// </summary>
	public void Reset(){
		hasPaintedBrownLastFrame=false;
		hasPaintedBrown=false;
	}
	
	public bool HasBeenPainted(){
		return hasBeenPainted;
	}

	/// <summary>
	/// IsPointInsideQuad yields the point as a fraction of the quad's size; multiplying by width
	/// and pixels-per-unit gives the pixel, e.g. 0.5 × 10 × 51.2 = 256. terrainPixel is written
	/// even when the point is outside, so check the return value first.
	/// </summary>
	public bool IsInsideTerrain(Vector3 position, ref Vector2 terrainPixel){
		Vector2 paintedPointInTerrainSpace = Vector2.zero;
		bool inside=quad.IsPointInsideQuad(new Vector2(position.x,position.y), ref paintedPointInTerrainSpace);
		terrainPixel.x = (int)((paintedPointInTerrainSpace.x*quad.width) * worldToTerrainPixelFactor.x);
		terrainPixel.y = (int)((paintedPointInTerrainSpace.y*quad.height) * worldToTerrainPixelFactor.y);
		return inside;
	}
	
	//La cuestión de esto es almacenar en memoria los terrenos más cercanos a este, de esta manera en
	//VD_PhysicsManager.BoundPlayerToTerrain no tenemos que recorrernos el Array de terrenos entero, si no los 6 único terrenos que nos llevamos por delante.
	public void PrecalculateNearestTerrainsRec(ref List<VD_Terrain> nNearestTerrains, int n, int totalN){
		
		// The start terrain is added first so the walk never lists it twice.
		if(!(nNearestTerrains.Contains(this))){
			nNearestTerrains.Add(this);
		}
		
		// Direct connections are appended until the list holds totalN terrains.
		for(int k=0;k<terrainConnections.Count;k++){
			if(!(nNearestTerrains.Contains(terrainConnections[k])) && nNearestTerrains.Count<totalN){
				nNearestTerrains.Add(terrainConnections[k]);
			}
		}
		
		// Each recursion visits the list entry at index totalN-n, so successive calls walk entries
		// 0, 1, 2, … in breadth-first order; with totalN 6 entries 0 to 4 are expanded and the
		// walk stops at n 1 or when no entry exists at that index.
		if(n>1 && totalN-n < nNearestTerrains.Count){
			if(nNearestTerrains[totalN-n]!=null){
				nNearestTerrains[totalN-n].PrecalculateNearestTerrainsRec(ref nNearestTerrains, n-1, totalN);
			}else{
				if(!(nNearestTerrains.Contains(this))){
					nNearestTerrains.Add(this);
				}
			}
		}
	}
	
	public bool StartRead(){	
		return startRead;
	}
	
	public bool CompleteRead(){	
		return completeRead;
	}
	
	public bool HasFinishedRemovingAllPaintings(){
	
		return hasFinishedRemovingAllPaintings;
	}
	
	/// <summary>
	/// Caps the cache at terrainCacheSize, or at the number of level terrains when fewer exist;
	/// physicsManager must already be set by Initialize and connections added.
	/// </summary>
	public void PrecalculateNearestTerrains(){
		nearestTerrains= new List<VD_Terrain>();
		if(physicsManager.levelTerrains.Count<physicsManager.terrainCacheSize){
			PrecalculateNearestTerrainsRec(ref nearestTerrains, physicsManager.levelTerrains.Count, physicsManager.levelTerrains.Count);
		}else{
			PrecalculateNearestTerrainsRec(ref nearestTerrains, physicsManager.terrainCacheSize, physicsManager.terrainCacheSize);
		}
	}
	
	public Texture2D GetPhysicsTexture(){
		return physicsTexture;
	}

	/// <summary>
	/// Sets up all state the other methods rely on; GameObject.Find returns null when no object
	/// with that name exists, so the GetComponent call then throws.
	/// </summary>
	public void Initialize(){
		hudTerrainPainter = GameObject.Find("HudTerrainPainter").GetComponent(typeof(VD_HudTerrainPainter)) as VD_HudTerrainPainter;
		
		physicsTexture= renderer.material.mainTexture as Texture2D;
		
		screenManager = FindObjectOfType(typeof(VD_ScreenManager)) as VD_ScreenManager;
		physicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;
		brushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;
		gameWorldManager = FindObjectOfType(typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		
		terrainPixelToWorldFactor = new Vector2();
		
		// A zero-sized texture would divide by zero; the guards set the factor to 0 instead,
		// though the reciprocal below still yields float infinity.
		if(physicsTexture.width != 0){
			terrainPixelToWorldFactor.x = transform.localScale.x/physicsTexture.width;
		}else{
			terrainPixelToWorldFactor.x = 0;
		}
		
		if(physicsTexture.height != 0){
			terrainPixelToWorldFactor.y = transform.localScale.y/physicsTexture.height;
		}else{
			terrainPixelToWorldFactor.x = 0;
		}
		
		worldToTerrainPixelFactor = new Vector2();
		
		// Reciprocals of the pixel-to-world factors, e.g. 1 / 0.01953 ≈ 51.2 pixels per unit.
		worldToTerrainPixelFactor.x = 1/terrainPixelToWorldFactor.x;
		worldToTerrainPixelFactor.y = 1/terrainPixelToWorldFactor.y;
		
		isDebuggingPhysics=false;
		
		// The painter must be a component on the same GameObject; it receives the eraser speed and
		// distance from the brush manager.
		terrainPainter = GetComponent<VD_TerrainPainter>();
		terrainPainter.InitializeTerrainPainter(brushManager, this, physicsManager, brushManager.removingSpeed, brushManager.removingDistance, false, 0);
		
		// The terrain's world rectangle is centred on its position with localScale as width and
		// height.
		quad = new VD_Quad(transform.position, transform.localScale.x, transform.localScale.y);
		
		// Registration happens only after factors, painter and quad exist, so the physics manager
		// sees a fully set up terrain.
		physicsManager.AddTerrain(this);
	}
	
	public void AddConnection(VD_Terrain connectedTerrain){
		terrainConnections.Add(connectedTerrain);
	}

	/// <summary>
	/// Uses the reader's current width, falling back to the material texture when no reader is
	/// assigned.
	/// </summary>
	public int GetWidthInPixels(){
		
		if(terrainReader==null){
			Texture2D map = renderer.material.mainTexture as Texture2D;
			return map.width;
		}else{
			return terrainReader.currentWidth;
		}

	}

	public int GetHeightInPixels(){
		
		if(terrainReader==null){
			Texture2D map = renderer.material.mainTexture as Texture2D;
			return map.height;
		}else{
			return terrainReader.currentHeight;
		}
	}
	
	/// <summary>
	/// Clamps to 0…width-1; with width 512, -3 becomes 0 and 600 becomes 511.
	/// </summary>
	private int CorrectX(int x){
		if(x<0){
			x=0;
		}
		
		if(x>GetWidthInPixels()-1){
			x= GetWidthInPixels()-1;
		}
		
		return x;
	}
	
	private int CorrectY(int y){
		if(y<0){
			y=0;
		}
		
		if(y>GetHeightInPixels()-1){
			y= GetHeightInPixels()-1;
		}
		
		return y;
	}
	
	public bool IsReaded(){
		return terrainReader!=null && terrainReader.IsReaded();
	}

	/// <summary>
	/// Linear scan of row y's runs returning the first run whose end is at or past x; with run ends
	/// 99, 149 and 511 and x 120 it returns 1. If no run qualifies it returns the last index, and y
	/// is not clamped, so callers must pass a valid row.
	/// </summary>
	private int FindCurrentRowsBlock(int x, int y){
		int j,a;
		bool found=false;
		
		j=0;
		while(!found && j< terrainReader.terrainInfo.rows[y].l.Length){
			a=terrainReader.terrainInfo.rows[y].l[j].end-x;
			found = a>=0;
			j++;
		}
		return j-1;
	}
	
	/// <summary>
	/// Shorthand for a stamp that is not a cross-terrain repeat and uses this terrain's own
	/// painter.
	/// </summary>
	public int PaintBrush(int x, int y, VD_Brush brush, bool doRecentVertexAnimation, bool usePainting, out bool hasTouchedPaintableZone, bool ignoreBackgorunds, ref TerrainColor paintSpriteColor){
		return PaintBrush(x,y,brush,doRecentVertexAnimation,usePainting, out hasTouchedPaintableZone, ignoreBackgorunds, ref paintSpriteColor, false, null);
	}
	
	public int PaintBrush(int x, int y, VD_Brush brush, bool doRecentVertexAnimation, bool usePainting, out bool hasTouchedPaintableZone, bool ignoreBackgorunds, ref TerrainColor paintSpriteColor, bool isBetweenTerrainPaint){
		return PaintBrush(x,y,brush,doRecentVertexAnimation,usePainting, out hasTouchedPaintableZone, ignoreBackgorunds, ref paintSpriteColor, isBetweenTerrainPaint, null);
	}
	
	/// <summary>
	/// Stamps one brush centred on pixel (x, y) into both the physics map and the graphics, then
	/// forwards the stamp to neighbouring terrains when it spills over an edge. It returns changed
	/// border or terrain-end pixels for paint, or removed physics pixels for the eraser.
	/// </summary>
	public int PaintBrush(int x, int y, VD_Brush brush, bool doRecentVertexAnimation, bool usePainting, out bool hasTouchedPaintableZone, bool ignoreBackgorunds, ref TerrainColor paintSpriteColor, bool isBetweenTerrainPaint, VD_TerrainPainter autoPaintToUseInstead){
		char alphaMaskValue;
		
		VD_TerrainPainter terrainPainterToUse;
		
		// A supplied painter is used for auto paints; its presence is also reported to
		// CheckPaintingStuff.
		if(autoPaintToUseInstead!=null){
			terrainPainterToUse = autoPaintToUseInstead;
		}else{
			terrainPainterToUse = terrainPainter;
		}
		
		hasTouchedPaintableZone=false;
		
		float brushWidth2;
		float brushHeight2;
		// A black brush is the eraser and uses the eraser dimensions.
		if(brush.paintColor!=TerrainColor.Black){		
			brushWidth2 = brushManager.brushWidth;
			brushHeight2 = brushManager.brushHeight;
		}else{
			brushWidth2 = brushManager.eraserWidth;
			brushHeight2 = brushManager.eraserHeight;
		}

		int paintedPixels=0;

		int widthPixels;
		int heightPixels;
		
		// Brush size is truncated to whole pixels and converted back, so the world size snaps to
		// the pixel grid: 0.5 × 51.2 = 25 pixels, and 25 × 0.01953 ≈ 0.488 units.
		widthPixels = (int)(brushWidth2 * worldToTerrainPixelFactor.x);
		heightPixels = (int)(brushHeight2 * worldToTerrainPixelFactor.y);
		
		float brushWidth3 = widthPixels * terrainPixelToWorldFactor.x;
		float brushHeight3 = heightPixels *terrainPixelToWorldFactor.y;
		
		//Calculamos la posicion en mundo del sistema de gameobject del terreno a pintar como sus pixeles.
		float paintPositionX = ((x-GetWidthInPixels()/2 + 1)*terrainPixelToWorldFactor.x) + transform.position.x - brushWidth3*0.5f;
		// Converts the centre pixel to world relative to the texture centre, plus one pixel, then
		// moves half a brush down to the stamp's bottom edge; x works the same way on the line
		// above.
		float paintPositionY = ((y-GetHeightInPixels()/2 + 1)*terrainPixelToWorldFactor.y) + transform.position.y - brushHeight3*0.5f;
		
		// World centre of the stamp, handed to the painter as the reference point for its quads.
		Vector3 position = new Vector3(paintPositionX + brushWidth3*0.5f,paintPositionY + brushHeight3*0.5f,0);
		
		//Calculamos en los pixeles totales del terreno donde iria la esquina inferior izda. del brush
		int leftX = x - widthPixels/2;
		// Inclusive pixel bounds of the stamp; a 25-pixel brush at x 100 spans 88…112. They can
		// fall outside the map, which is what triggers the neighbour propagation further down.
		int rightX = x + widthPixels/2;
		int bottomY = y - heightPixels/2;
		int topY = y + heightPixels/2;
		
		// The graphic bounds start equal to the brush bounds, so the corrections below are zero:
		// the stamp keeps its full size, brushTexMaxU equals brushTexMinU, and brushTexMinUCalc
		// lies a full brushTextureRelativeWidth past it.
		int graphicLeftX = leftX;
		int graphicRightX = rightX;
		int graphicBottomY = bottomY;
		int graphicTopY = topY;
		
		brushWidth3 -= (Mathf.Abs(leftX-graphicLeftX) + Mathf.Abs(rightX-graphicRightX))*terrainPixelToWorldFactor.x;
		brushHeight3 -= (Mathf.Abs(bottomY-graphicBottomY) + Mathf.Abs(topY-graphicTopY))*terrainPixelToWorldFactor.y;
		
		paintPositionX += Mathf.Abs(leftX-graphicLeftX)*terrainPixelToWorldFactor.x;
		paintPositionY += Mathf.Abs(bottomY-graphicBottomY)*terrainPixelToWorldFactor.y;
		
		float brushTexMinU;
		float brushTexMinV;
		float aux1;
		float aux2;
		
		// Only the minimum U and V of the brush's texture region are used; the other two outputs
		// are discarded.
		terrainPainterToUse.CalculateTextureCoords(false, out brushTexMinU, out brushTexMinV, out aux1, out aux2);
		
		float brushTexMaxU = brushTexMinU + (brushManager.brushTextureRelativeWidth*((float)Mathf.Abs(leftX-graphicLeftX)/(float)widthPixels));
		float brushTexMinUCalc = brushTexMinU + (brushManager.brushTextureRelativeWidth*(1-(float)Mathf.Abs(rightX-graphicRightX)/(float)widthPixels));
		
		float brushTexMaxV =brushTexMinV +(brushManager.brushTextureRelativeHeight*((float)Mathf.Abs(bottomY-graphicBottomY)/(float)heightPixels));
		
		//Comprobamos si hemos pintado que no se produzcan fallos debido a backgorunds.
		bool notCancel=false;

		bool graphicsChanged = false;
		
		bool backgorundNonTraspasableHasBeenTouchedIfActivated = false;
		
		// The world manager decides from colour, stamp rectangle and auto-paint flag whether the
		// stamp goes ahead, and may change paintSpriteColor; when it refuses, nothing is painted
		// but the sprite-colour choice at the end still runs.
		notCancel= gameWorldManager.CheckPaintingStuff(brushManager.GetSelectedBrushTerrainColor(), new VD_Quad(new Vector3(paintPositionX + brushWidth3*0.5f,paintPositionY + brushHeight3*0.5f,0), brushWidth3, brushHeight3), (autoPaintToUseInstead!=null), ref paintSpriteColor, ignoreBackgorunds);
			
		if(notCancel){
						
			//Pintables
			if(brush.paintColor != TerrainColor.Black){
				// Quads emitted between StartPack and EndPack are kept by ApplyChanges only if
				// graphicsChanged ends up true, and are dropped by RevertChanges otherwise.
				terrainPainterToUse.StartPack();

				// Every colour except yellow also asks the physics manager whether this stamp cuts
				// an electricity path.
				if(brush.paintColor!=TerrainColor.Yellow){
					VD_Quad paintQuad = new VD_Quad(new Vector3(paintPositionX + brushWidth3*0.5f,paintPositionY + brushHeight3*0.5f,0), brushWidth3, brushHeight3);
					physicsManager.CheckIfElectricityPathHasBeenCut(paintQuad);
				}
				
				// Rows in which every pixel is graphics-paintable accumulate in
				// paintedRowsInABlock so they can be drawn as one tall quad;
				// alreadyPaintedRowsInABlock counts those rows whose pixels already had the brush
				// colour.
				int paintedRowsInABlock=0;
				int alreadyPaintedRowsInABlock=0;
				for(int j=graphicBottomY; j<=graphicTopY; j++){
					
					bool rowHasBeenPainted=false;
					int paintedGraphicPixelsInARow=0;
					int paintedGraphicPixelsInARowLineTotal=0;
					for(int i=graphicLeftX; i<=graphicRightX; i++){
						
						// Pixels outside the map read the nearest edge pixel's colour, so they
						// still shape the graphics, but they are never written to the physics map.
						bool out1= i<0 || i> terrainReader.currentWidth-1 || j<0 || j> terrainReader.currentHeight-1;
						
						// The mask is sampled at the pixel's fractional position within the brush;
						// only the value 'b' lets a pixel be painted.
						alphaMaskValue = brush.GetAlphaMaskValue((float)(i-graphicLeftX)/(float)widthPixels, (float)(j-graphicBottomY)/(float)heightPixels);
						
						TerrainColor scenarioColor;
						TerrainBorder border;
						if(!out1){
							scenarioColor = terrainReader.GetTerrainColorAndBorder(i,j, out border);
						}else{
						
							int iCorrected=i;
							int jCorrected=j;
							
							if(i<0){
								iCorrected=0;
							}else if(i> terrainReader.currentWidth-1){
								iCorrected=terrainReader.currentWidth-1;
							}
							
							if(j<0){
								jCorrected=0;
							}else if(j> terrainReader.currentHeight-1){
								jCorrected=terrainReader.currentHeight-1;
							}
							
							scenarioColor = terrainReader.GetTerrainColorAndBorder(iCorrected,jCorrected, out border);
						}
						
						// Remembers contact with non-passable, non-paintable background so the
						// sprite colour can switch at the end.
						if(!backgorundNonTraspasableHasBeenTouchedIfActivated && scenarioColor == TerrainColor.NonTraspasableNonPaintable){
							backgorundNonTraspasableHasBeenTouchedIfActivated=true;
						}
						
						bool paintable;
						
						paintable = TerrainTextureReader.IsPhysicsPaintable(scenarioColor, border) && !out1;
						
						hasTouchedPaintableZone = hasTouchedPaintableZone || ( paintable && alphaMaskValue=='b');
						
						// Physics is written only where the colour actually changes, yet only
						// Border and TerrainEnd pixels count toward the return value, so
						// recolouring interior pixels returns 0.
						if(!out1 && brush.paintColor != scenarioColor && paintable && alphaMaskValue=='b'){
							hasTouchedPaintableZone=true;
							terrainReader.SetTerrainColor(i, j, brush.paintColor);
							if(border == TerrainBorder.Border || border==TerrainBorder.TerrainEnd){
								paintedPixels++;
							}
						}
						
						// Graphics eligibility is tested separately from physics, using the colour
						// read before the write above, so the comparison that follows is against
						// the old colour.
						bool graphicable = TerrainTextureReader.IsGraphicsPaintable(scenarioColor, border);
						
						if(graphicable){
							paintedGraphicPixelsInARow++;
							
							if(scenarioColor== brush.paintColor){
								paintedGraphicPixelsInARowLineTotal++;
							}
							
							// Each border pixel gets its own quad, enlarged by borderScale and
							// centred on the pixel.
							if(TerrainTextureReader.IsBorderOrTerrainEnd(border) && scenarioColor!= brush.paintColor && alphaMaskValue=='b' &&brushManager.paintBordersGraphicsActivated){
								terrainPainterToUse.PaintBorder(brush.paintColor, doRecentVertexAnimation, terrainPixelToWorldFactor, position, paintPositionX + (float) (i-leftX) *terrainPixelToWorldFactor.x - brushManager.borderScale*0.5f, paintPositionY + (float) (j-bottomY) * terrainPixelToWorldFactor.y - brushManager.borderScale*0.5f, terrainPixelToWorldFactor.x+brushManager.borderScale, terrainPixelToWorldFactor.y+brushManager.borderScale, false);
							}
						}else{
							
							// A non-graphicable pixel ends the current horizontal run: a
							// one-pixel-tall quad covering the run is emitted with UVs
							// proportional to its position in the brush, and the row is marked as
							// broken.
							if(paintedGraphicPixelsInARow>0){
								graphicsChanged = graphicsChanged || paintedGraphicPixelsInARow!=paintedGraphicPixelsInARowLineTotal;
								if(brushManager.paintBordersGraphicsActivated){
							
									terrainPainterToUse.PaintQuad(brush.paintColor, false, position, paintPositionX + (float) (i-paintedGraphicPixelsInARow-leftX) *terrainPixelToWorldFactor.x, paintPositionY + (float) (j-bottomY) * terrainPixelToWorldFactor.y, paintedGraphicPixelsInARow*terrainPixelToWorldFactor.x, terrainPixelToWorldFactor.y, ((float) (i-leftX-paintedGraphicPixelsInARow)/widthPixels)*brushManager.brushTextureRelativeWidth + brushTexMinU, ((float) (j-bottomY)/heightPixels)*brushManager.brushTextureRelativeHeight + brushTexMinV, ((float) (i-leftX)/widthPixels)*brushManager.brushTextureRelativeWidth + brushTexMinU, ((float) (j+1-bottomY)/heightPixels)*brushManager.brushTextureRelativeHeight + brushTexMinV);
								}
								paintedGraphicPixelsInARow=0;
								paintedGraphicPixelsInARowLineTotal=0;
							}
							
							rowHasBeenPainted=true;
						}
					}
					
					// Flushes a run that reached the right edge of a broken row, using
					// brushTexMinUCalc as its right U.
					if(rowHasBeenPainted && paintedGraphicPixelsInARow>0){
						graphicsChanged = graphicsChanged || paintedGraphicPixelsInARow!=paintedGraphicPixelsInARowLineTotal;
					
						if(brushManager.paintBordersGraphicsActivated){

							terrainPainterToUse.PaintQuad(brush.paintColor, false, position, paintPositionX + (float) (graphicRightX+1-paintedGraphicPixelsInARow-leftX) *terrainPixelToWorldFactor.x, paintPositionY + (float) (j-bottomY) * terrainPixelToWorldFactor.y, (paintedGraphicPixelsInARow-1)*terrainPixelToWorldFactor.x, terrainPixelToWorldFactor.y, ((float) (graphicRightX+1-leftX-paintedGraphicPixelsInARow)/widthPixels)*brushManager.brushTextureRelativeWidth + brushTexMinU, ((float) (j-bottomY)/heightPixels)*brushManager.brushTextureRelativeHeight + brushTexMinV, brushTexMinUCalc, ((float) (j+1-bottomY)/heightPixels)*brushManager.brushTextureRelativeHeight + brushTexMinV);
						}
					}
					
					// A broken row first flushes the block of complete rows stacked below it as a
					// single quad.
					if(rowHasBeenPainted && paintedRowsInABlock>0){
						graphicsChanged = graphicsChanged || paintedRowsInABlock!=alreadyPaintedRowsInABlock;
					
						if(brushManager.paintBordersGraphicsActivated){
							
							terrainPainterToUse.PaintQuad(brush.paintColor, false, position, paintPositionX, paintPositionY + (float) (j-paintedRowsInABlock-bottomY) * terrainPixelToWorldFactor.y, brushWidth3, paintedRowsInABlock*terrainPixelToWorldFactor.y, brushTexMaxU, ((float) (j-bottomY-paintedRowsInABlock)/heightPixels)*brushManager.brushTextureRelativeHeight + brushTexMaxV, brushTexMinUCalc, ((float) (j-bottomY)/heightPixels)*brushManager.brushTextureRelativeHeight + brushTexMaxV);
						}
						alreadyPaintedRowsInABlock=0;
						paintedRowsInABlock=0;
					}else if(!rowHasBeenPainted){
						paintedRowsInABlock++;
						if(paintedGraphicPixelsInARowLineTotal==paintedGraphicPixelsInARow){
							alreadyPaintedRowsInABlock++;
						}
					}
				}
				
				// Flushes the last block; it is drawn when it spans every row or when border
				// graphics are on, so with borders off a partly blocked stamp emits no run or
				// block quads.
				if(paintedRowsInABlock>0){
					graphicsChanged = graphicsChanged || paintedRowsInABlock!=alreadyPaintedRowsInABlock;
						
					if((paintedRowsInABlock==graphicTopY-graphicBottomY+1) || brushManager.paintBordersGraphicsActivated){
						
						// Recent-vertex animation applies only when the block height equals
						// heightPixels; a 25-pixel brush spans y-12…y+12, which is 25 rows, so a
						// fully open stamp qualifies.
						terrainPainterToUse.PaintQuad(brush.paintColor, doRecentVertexAnimation && paintedRowsInABlock==heightPixels, position, paintPositionX, paintPositionY + (float) (graphicTopY+1-paintedRowsInABlock-bottomY) * terrainPixelToWorldFactor.y, brushWidth3, paintedRowsInABlock*terrainPixelToWorldFactor.y, brushTexMaxU, ((float) (graphicTopY+1-bottomY-paintedRowsInABlock)/heightPixels)*brushManager.brushTextureRelativeHeight + brushTexMaxV, brushTexMinUCalc, ((float) (graphicTopY+1-bottomY)/heightPixels)*brushManager.brushTextureRelativeHeight + brushTexMaxV);
					}
					
					paintedRowsInABlock=0;
					alreadyPaintedRowsInABlock=0;
				}

				terrainModifiedSinceLastDebugUpdate=true;
                
                terrainPainterToUse.EndPack();

				// Paint is charged only when some pixel took a new colour, so stroking over the
				// same colour costs nothing.
				if(graphicsChanged){
					if(usePainting){
						brushManager.UsePainting(terrainPainterToUse.GetNumberOfPaintedQuads());
					}
					terrainPainterToUse.ApplyChanges();
				}else{
					terrainPainterToUse.RevertChanges();
				}
				
				if(paintedPixels>0){
					physicsManager.ActivateRefreshYellow();
				}
				
				// Only the original call propagates, and forwarded calls pass true here so a
				// stroke cannot bounce back. The centre is moved paintBetweenTerrainsMargin pixels
				// past the edge; if that point is still inside this terrain, its id matches and
				// the neighbour is skipped, so only stamps centred within the margin spill over.
				if(!isBetweenTerrainPaint && paintedPixels>0){
					bool hasTouchedPaintableZoneBetweenTerrains;
					
					//Ahora vamos a mirar a las contigueas para extender esos pintados.
					//Izquierda
					if(leftX<0){
						// For example, with margin 5 and x 3 the probe is -2, which
						// CalculateProperTerrainPositions maps to the left neighbour's last column
						// with y shifted into its pixel space.
						TerrainPosition terrainPositionToUse1 = new TerrainPosition(x-brushManager.paintBetweenTerrainsMargin, y, terrainReader);
						
						terrainPositionToUse1 = CalculateProperTerrainPositions(terrainPositionToUse1);
						
						if(terrainPositionToUse1.reader.GetTerrainId()!= id){
							physicsManager.GetLevelTerrain(terrainPositionToUse1.reader.GetTerrainId()).PaintBrush(terrainPositionToUse1.x, terrainPositionToUse1.y, brush, doRecentVertexAnimation, usePainting, out hasTouchedPaintableZoneBetweenTerrains, ignoreBackgorunds, ref paintSpriteColor, true);
						}
					}
					//Derecha
					if(rightX>terrainReader.currentWidth-1){
						TerrainPosition terrainPositionToUse2 = new TerrainPosition(x+brushManager.paintBetweenTerrainsMargin, y, terrainReader);
						
						terrainPositionToUse2 = CalculateProperTerrainPositions(terrainPositionToUse2);
						
						if(terrainPositionToUse2.reader.GetTerrainId()!= id){
							physicsManager.GetLevelTerrain(terrainPositionToUse2.reader.GetTerrainId()).PaintBrush(terrainPositionToUse2.x, terrainPositionToUse2.y, brush, doRecentVertexAnimation, usePainting, out hasTouchedPaintableZoneBetweenTerrains, ignoreBackgorunds, ref paintSpriteColor, true);
						}
					}
					//Abajo
					if(bottomY<0){
						TerrainPosition terrainPositionToUse3 = new TerrainPosition(x, y-brushManager.paintBetweenTerrainsMargin, terrainReader);
						
						terrainPositionToUse3 = CalculateProperTerrainPositions(terrainPositionToUse3);
						
						if(terrainPositionToUse3.reader.GetTerrainId()!= id){
							physicsManager.GetLevelTerrain(terrainPositionToUse3.reader.GetTerrainId()).PaintBrush(terrainPositionToUse3.x, terrainPositionToUse3.y, brush, doRecentVertexAnimation, usePainting, out hasTouchedPaintableZoneBetweenTerrains, ignoreBackgorunds, ref paintSpriteColor, true);
						}
					}
					//Arriba
					if(topY>terrainReader.currentHeight-1){
						TerrainPosition terrainPositionToUse4 = new TerrainPosition(x, y+brushManager.paintBetweenTerrainsMargin, terrainReader);
						
						terrainPositionToUse4 = CalculateProperTerrainPositions(terrainPositionToUse4);
						
						if(terrainPositionToUse4.reader.GetTerrainId()!= id){
							physicsManager.GetLevelTerrain(terrainPositionToUse4.reader.GetTerrainId()).PaintBrush(terrainPositionToUse4.x, terrainPositionToUse4.y, brush, doRecentVertexAnimation, usePainting, out hasTouchedPaintableZoneBetweenTerrains, ignoreBackgorunds, ref paintSpriteColor, true);
						}
					}
				}
				
				hasBeenPainted = hasBeenPainted || paintedPixels>0;
				
			//Borratodos
			}else{
				// The eraser rectangle is centred on the pixel itself, without the one-pixel and
				// half-brush offsets used for painting.
				float paintPositionXPhysics=(x-GetWidthInPixels()/2)*terrainPixelToWorldFactor.x + transform.position.x;
				float paintPositionYPhysics=(y-GetHeightInPixels()/2)*terrainPixelToWorldFactor.y + transform.position.y;
				
				paintedPixels+= terrainReader.RemovePhysicsColors(leftX, rightX, bottomY, topY);
				
				// Graphics in the eraser area are removed and totalRemovePaintQuad may grow; the
				// returned count refunds paint when usePainting is set.
				int numPaints = terrainPainterToUse.RemovePaints(true, firstRemovePaintThisFrame, ref totalRemovePaintQuad, new VD_Quad(new Vector3(paintPositionXPhysics,paintPositionYPhysics,0), brushWidth3, brushHeight3));
				// The eraser always reports a touch, which is what lets a stroke keep going.
				hasTouchedPaintableZone=true;
				firstRemovePaintThisFrame=false;
				terrainModifiedSinceLastDebugUpdate=true;
				
				if(usePainting){
					brushManager.ReloadPainting(numPaints);
				}
				
				if(paintedPixels>0){
					physicsManager.ActivateRefreshYellow();
				}
				
				// Eraser propagation uses one-pixel probes and does not depend on removed pixels,
				// so any overlap past an edge reaches the neighbour.
				if(!isBetweenTerrainPaint){
					bool hasTouchedPaintableZoneBetweenTerrains;
					
					//Ahora vamos a mirar a las contigueas si tenemos que propagar el repintado.
					//Izquierda
					if(leftX<0){
						TerrainPosition terrainPositionToUse1 = new TerrainPosition(x-1, y, terrainReader);
						
						terrainPositionToUse1 = CalculateProperTerrainPositions(terrainPositionToUse1);
						
						if(terrainPositionToUse1.reader.GetTerrainId()!=id){
							physicsManager.GetLevelTerrain(terrainPositionToUse1.reader.GetTerrainId()).PaintBrush(terrainPositionToUse1.x, terrainPositionToUse1.y, brush,  doRecentVertexAnimation, usePainting, out hasTouchedPaintableZoneBetweenTerrains, ignoreBackgorunds, ref paintSpriteColor, true);
						}
					}
					//Derecha
					if(rightX>terrainReader.currentWidth-1){
						TerrainPosition terrainPositionToUse2 = new TerrainPosition(x+1, y, terrainReader);
						
						terrainPositionToUse2 = CalculateProperTerrainPositions(terrainPositionToUse2);
						
						if(terrainPositionToUse2.reader.GetTerrainId()!=id){
							physicsManager.GetLevelTerrain(terrainPositionToUse2.reader.GetTerrainId()).PaintBrush(terrainPositionToUse2.x, terrainPositionToUse2.y, brush, doRecentVertexAnimation, usePainting, out hasTouchedPaintableZoneBetweenTerrains, ignoreBackgorunds, ref paintSpriteColor, true);
						}
					}
					//Abajo
					if(bottomY<0){
						TerrainPosition terrainPositionToUse3 = new TerrainPosition(x, y-1, terrainReader);
						
						terrainPositionToUse3 = CalculateProperTerrainPositions(terrainPositionToUse3);
						
						if(terrainPositionToUse3.reader.GetTerrainId()!=id){
							physicsManager.GetLevelTerrain(terrainPositionToUse3.reader.GetTerrainId()).PaintBrush(terrainPositionToUse3.x, terrainPositionToUse3.y, brush,  doRecentVertexAnimation, usePainting,out hasTouchedPaintableZoneBetweenTerrains, ignoreBackgorunds, ref paintSpriteColor, true);
						}
					}
					//Arriba
					if(topY>terrainReader.currentHeight-1){
						TerrainPosition terrainPositionToUse4 = new TerrainPosition(x, y+1, terrainReader);
						
						terrainPositionToUse4 = CalculateProperTerrainPositions(terrainPositionToUse4);
						
						if(terrainPositionToUse4.reader.GetTerrainId()!=id){
							physicsManager.GetLevelTerrain(terrainPositionToUse4.reader.GetTerrainId()).PaintBrush(terrainPositionToUse4.x, terrainPositionToUse4.y, brush,  doRecentVertexAnimation, usePainting, out hasTouchedPaintableZoneBetweenTerrains, ignoreBackgorunds, ref paintSpriteColor, true);
						}
					}
				}
			}
		}

		// The sprite takes the selected colour when a paintable zone was touched, unless the
		// eraser is selected and the sprite was not already black; otherwise contact with
		// non-passable background, which only the paint branch records, switches to the world
		// manager's colour.
		if((brushManager.GetSelectedBrushTerrainColor()!=TerrainColor.Black || (paintSpriteColor==TerrainColor.Black)) && hasTouchedPaintableZone){
			paintSpriteColor = brushManager.GetSelectedBrushTerrainColor();
		}else{
			if(backgorundNonTraspasableHasBeenTouchedIfActivated){
				paintSpriteColor = gameWorldManager.GetHasPaintedOnMagentaSpriteColor();
				brushManager.SetHasPaintedOnMagenta(true);
			}
		}
		
		return paintedPixels;
	}
	
	/// <summary>
	/// Difference between top bounds converted to the neighbour's pixels, truncated toward zero;
	/// tops at 5 and 7 with 51.2 pixels per unit give -102.
	/// </summary>
	private int CalculateTerrainPixelDisplacementY(VD_Terrain currentTerrain, VD_Terrain nearTerrain){
        float displacement = currentTerrain.quad.topBound - nearTerrain.quad.topBound;
		displacement*=nearTerrain.worldToTerrainPixelFactor.y;
		return (int) displacement;
	}
	
	/// <summary>
	/// Same as the vertical case but using right bounds, giving the x shift between the two pixel
	/// grids.
	/// </summary>
	private int CalculateTerrainPixelDisplacementX(VD_Terrain currentTerrain, VD_Terrain nearTerrain){
        float displacement = currentTerrain.quad.rightBound - nearTerrain.quad.rightBound;
		displacement*=nearTerrain.worldToTerrainPixelFactor.x;
		return (int) displacement;
	}
	
	//Crea un nuevo terrainPosition en caso de que se pase el índice de la X o de la Y de los límites del terreno. En este nuevo terrainPosition su reader
	//es el del terreno que está junto a este y sus coordenadas son las que tendria el terreno partiendo de las que tiene el terreno del parámetro terrainPosition.
	public TerrainPosition CalculateProperTerrainPositions(TerrainPosition terrainPosition){
		// The current terrain is looked up through the reader's id rather than this, so positions
		// already belonging to another terrain resolve correctly. The first loaded connection
		// lying further left whose shifted row lands strictly inside it takes the position at its
		// last column; row 0 is rejected by the > 0 test.
		if(terrainPosition.x<0){
			VD_Terrain currentTerrain = physicsManager.GetLevelTerrain(terrainPosition.reader.GetTerrainId());
		
			for(int i=0;i<currentTerrain.terrainConnections.Count;i++){	
				if(currentTerrain.terrainConnections[i].IsReaded()){
					if(currentTerrain.terrainConnections[i].quad.leftBound < currentTerrain.quad.leftBound){
						int newY = terrainPosition.y + CalculateTerrainPixelDisplacementY(currentTerrain, currentTerrain.terrainConnections[i]);
						
						if(newY>0 && newY < currentTerrain.terrainConnections[i].terrainReader.currentHeight){
							terrainPosition.y = newY;
							terrainPosition.x = currentTerrain.terrainConnections[i].terrainReader.currentWidth -1 ;
							terrainPosition.reader = currentTerrain.terrainConnections[i].terrainReader;
							return terrainPosition;
						}						
					}
				}
			}
			// With no suitable neighbour the position is clamped to this terrain's edge column.
			terrainPosition.x=0;
		}else if(terrainPosition.x >= terrainPosition.reader.currentWidth){
			VD_Terrain currentTerrain = physicsManager.GetLevelTerrain(terrainPosition.reader.GetTerrainId());
			for(int i=0;i<currentTerrain.terrainConnections.Count;i++){	
				if(currentTerrain.terrainConnections[i].IsReaded()){
					if(currentTerrain.terrainConnections[i].quad.rightBound > currentTerrain.quad.rightBound){
											
						int newY = terrainPosition.y + CalculateTerrainPixelDisplacementY(currentTerrain, currentTerrain.terrainConnections[i]);
						
						if(newY>0 && newY < currentTerrain.terrainConnections[i].terrainReader.currentHeight){
							terrainPosition.y = newY;
							terrainPosition.x = 0;
							terrainPosition.reader = currentTerrain.terrainConnections[i].terrainReader;
							return terrainPosition;
						}
					}
				}
			}
			terrainPosition.x=terrainPosition.reader.currentWidth-1;
		}
		
		// The vertical overflow is checked only when no horizontal remap returned, using a column
		// shift from right bounds and landing on the neighbour's top or bottom row.
		if(terrainPosition.y<0){
			VD_Terrain currentTerrain = physicsManager.GetLevelTerrain(terrainPosition.reader.GetTerrainId());
			
			for(int i=0;i<currentTerrain.terrainConnections.Count;i++){	
				if(currentTerrain.terrainConnections[i].IsReaded()){
					if(currentTerrain.terrainConnections[i].quad.bottomBound < currentTerrain.quad.bottomBound){
											
						int newX = terrainPosition.x + CalculateTerrainPixelDisplacementX(currentTerrain, currentTerrain.terrainConnections[i]);
						
						if(newX>0 && newX < currentTerrain.terrainConnections[i].terrainReader.currentWidth){
							terrainPosition.x = newX;
							terrainPosition.y = currentTerrain.terrainConnections[i].terrainReader.currentHeight -1;
							terrainPosition.reader = currentTerrain.terrainConnections[i].terrainReader;
							return terrainPosition;
						}

					}
				}
			}
			terrainPosition.y=0;
		}else if(terrainPosition.y >= terrainPosition.reader.currentHeight){
			VD_Terrain currentTerrain = physicsManager.GetLevelTerrain(terrainPosition.reader.GetTerrainId());
			for(int i=0;i<currentTerrain.terrainConnections.Count;i++){	
				if(currentTerrain.terrainConnections[i].IsReaded()){
					if(currentTerrain.terrainConnections[i].quad.topBound > currentTerrain.quad.topBound){
											
						int newX = terrainPosition.x + CalculateTerrainPixelDisplacementX(currentTerrain, currentTerrain.terrainConnections[i]);
						
						if(newX>0 && newX < currentTerrain.terrainConnections[i].terrainReader.currentWidth){
							terrainPosition.x = newX;
							terrainPosition.y = 0;
							terrainPosition.reader = currentTerrain.terrainConnections[i].terrainReader;
							return terrainPosition;
						}
					}
				}
			}
			
			terrainPosition.y=terrainPosition.reader.currentHeight-1;
		}
		
		return terrainPosition;
	}

    public bool HasPaintingInsideRadium(Vector3 center, float radium){
		return terrainPainter.HasPaintingInsideRadium(center, radium);
	}
	
	/// <summary>
	/// Clears paint outside removeQuad instead of inside it, choosing graphics, physics or both by
	/// mode; it returns true when any paints were removed or the repaint removed border pixels.
	/// </summary>
	public bool RemovePaintingsOutside(RemovePaintingsMode removePaintingsMode, VD_Quad removeQuad, bool usePainting,bool brushSizeMargin, float radiumToUseInsteadQuad, VD_Logic logicToRemovePaints, bool createParticleWhenRemovingQuad){
		Vector2 leftTerrainSpace;
		Vector2 rightTerrainSpace;
		
		Vector2 paintedPointInTerrainSpace = Vector2.zero;
		
		if(!hasBeenPainted){
			return false;
		}
		
		int removedPixels=0;
		int removedPaints=0;
		
		// Grows the quad by one full brush in each dimension, half a brush on every side.
		if(brushSizeMargin){
			removeQuad = new VD_Quad(removeQuad.center, removeQuad.width + brushManager.brushWidth, removeQuad.height + brushManager.brushHeight);
		}
		
		if(removePaintingsMode == RemovePaintingsMode.Graphics || removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysicsNotRepaint || removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysics){

			// Graphics are removed before the physics pass in this method, the reverse of
			// RemovePaintings.
			removedPaints = terrainPainter.RemovePaintsOutside(false, ref totalRemovePaintQuad, removeQuad, radiumToUseInsteadQuad, logicToRemovePaints, createParticleWhenRemovingQuad);
		
			terrainModifiedSinceLastDebugUpdate=true;
		}
		
		if(removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysics || removePaintingsMode == RemovePaintingsMode.Physics || removePaintingsMode == RemovePaintingsMode.Undefined){
			// The inside test's result is ignored; CorrectX and CorrectY below clamp corners that
			// fall outside the terrain.
			quad.IsPointInsideQuad(new Vector2(removeQuad.bottomLeft.x,removeQuad.bottomLeft.y), ref paintedPointInTerrainSpace);
			leftTerrainSpace.x = (int)((paintedPointInTerrainSpace.x*quad.width) * worldToTerrainPixelFactor.x);
			leftTerrainSpace.y = (int)((paintedPointInTerrainSpace.y*quad.height) * worldToTerrainPixelFactor.y);
			
			quad.IsPointInsideQuad(new Vector2(removeQuad.topRight.x,removeQuad.topRight.y), ref paintedPointInTerrainSpace);
			rightTerrainSpace.x = (int)((paintedPointInTerrainSpace.x*quad.width) * worldToTerrainPixelFactor.x);
			rightTerrainSpace.y = (int)((paintedPointInTerrainSpace.y*quad.height) * worldToTerrainPixelFactor.y);
			
			int corrLeftX = CorrectX((int) leftTerrainSpace.x);
			int corrRightX = CorrectX((int) rightTerrainSpace.x);
			int corrBottomY = CorrectY((int) leftTerrainSpace.y);
			int corrTopY = CorrectY((int) rightTerrainSpace.y);
			
			removedPixels=0;
			
			//abajo izquierda a techo
			removedPixels+= terrainReader.RemovePhysicsColors(0, corrLeftX, 0, terrainReader.currentHeight-1);
			
			//abajo derecha a techo
			removedPixels+= terrainReader.RemovePhysicsColors(corrRightX, terrainReader.currentWidth-1, 0, terrainReader.currentHeight-1);

			//derecha abajo a izquierda
			removedPixels+= terrainReader.RemovePhysicsColors(0, terrainReader.currentWidth-1, 0, corrBottomY);
			
			//izquierda arriba a derecha
			removedPixels+= terrainReader.RemovePhysicsColors(0, terrainReader.currentWidth-1, corrTopY, terrainReader.currentHeight-1);
			
			if(removedPixels>0){
				physicsManager.ActivateRefreshYellow();
			}
		}
		
		if(removedPaints>0){
			if(removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysics || removePaintingsMode == RemovePaintingsMode.Physics || removePaintingsMode == RemovePaintingsMode.Undefined){
				terrainModifiedSinceLastDebugUpdate=true;
				physicsManager.ActivateRefreshYellow();
			}
		}
		
		// Physics modes then repaint the whole terrain (onlyRemovedPaintQuad false), and the
		// removed border count is added to the result.
		if(removePaintingsMode == RemovePaintingsMode.Physics || removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysics){
			removedPaints+=RepaintAll(usePainting, false);
		}
		
		return removedPaints>0;
	}
	
	/// <summary>
	/// Clears physics and/or graphics inside removeQuad, optionally only one colour. The overlap
	/// check uses the quad before any brush margin is added, so a quad just outside the terrain is
	/// rejected even if the margin would have reached it.
	/// </summary>
	public bool RemovePaintings(RemovePaintingsMode removePaintingsMode, VD_Quad removeQuad, bool usePainting, bool brushSizeMargin, float radiumToUseInsteadQuad, VD_Logic logicToRemovePaints, bool createParticleWhenRemovingQuad, bool removeOnlyOneColor, TerrainColor colorToRemove){
		Vector2 leftTerrainSpace;
		Vector2 rightTerrainSpace;
		
		Vector2 paintedPointInTerrainSpace = Vector2.zero;
		
		if(!hasBeenPainted || !quad.Overlaps(removeQuad, 0,0)){
			return false;
		}
		
		int removedPixels=0;
		int removedPaints=0;
		
		if(brushSizeMargin){
			removeQuad = new VD_Quad(removeQuad.center, removeQuad.width + brushManager.brushWidth, removeQuad.height + brushManager.brushHeight);
		}

		if(removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysics || removePaintingsMode == RemovePaintingsMode.Physics || removePaintingsMode == RemovePaintingsMode.Undefined){

			quad.IsPointInsideQuad(new Vector2(removeQuad.bottomLeft.x,removeQuad.bottomLeft.y), ref paintedPointInTerrainSpace);
			leftTerrainSpace.x = (int)((paintedPointInTerrainSpace.x*quad.width) * worldToTerrainPixelFactor.x);
			leftTerrainSpace.y = (int)((paintedPointInTerrainSpace.y*quad.height) * worldToTerrainPixelFactor.y);
			
			quad.IsPointInsideQuad(new Vector2(removeQuad.topRight.x,removeQuad.topRight.y), ref paintedPointInTerrainSpace);
			rightTerrainSpace.x = (int)((paintedPointInTerrainSpace.x*quad.width) * worldToTerrainPixelFactor.x);
			rightTerrainSpace.y = (int)((paintedPointInTerrainSpace.y*quad.height) * worldToTerrainPixelFactor.y);
			
			int corrLeftX = CorrectX((int) leftTerrainSpace.x);
			int corrRightX = CorrectX((int) rightTerrainSpace.x);
			int corrBottomY = CorrectY((int) leftTerrainSpace.y);
			int corrTopY = CorrectY((int) rightTerrainSpace.y);
			
			// Physics is cleared first here, restricted to colorToRemove when removeOnlyOneColor
			// is set.
			removedPixels = terrainReader.RemovePhysicsColors(corrLeftX, corrRightX, corrBottomY, corrTopY, removeOnlyOneColor, colorToRemove);
			
			if(removedPixels>0 ){
				physicsManager.ActivateRefreshYellow();
			}
		}
		
		if(removePaintingsMode == RemovePaintingsMode.Graphics || removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysicsNotRepaint || removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysics){

			// The second argument is false only for GraphicsAndPhysicsNotRepaint.
			removedPaints = terrainPainter.RemovePaints(false, !( removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysicsNotRepaint), ref totalRemovePaintQuad, removeQuad, radiumToUseInsteadQuad, logicToRemovePaints, createParticleWhenRemovingQuad, removeOnlyOneColor, colorToRemove);
			
			terrainModifiedSinceLastDebugUpdate=true;
		
			if(usePainting){
				brushManager.ReloadPainting(removedPaints);
			}
		}

		if(removePaintingsMode == RemovePaintingsMode.Physics || removePaintingsMode == RemovePaintingsMode.GraphicsAndPhysics){
			// The follow-up repaint is limited to removeQuad, already grown by any brush margin.
			removedPaints+=RepaintAll(usePainting, true, removeQuad);
		}
		
		return removedPaints>0;
	}

	/// <summary>
	/// Estimates coverage by sampling every spacing-th pixel in the clamped rectangle and counting
	/// each match as spacing² pixels, returning as soon as the estimate reaches the requirement;
	/// with spacing 2 and a requirement of 40 that is 10 matching samples. spacing must be positive
	/// or the loops never advance.
	/// </summary>
	public bool CountNumberOfPaintings(int requiredNumberOfPaintings, TerrainColor colorToCheck, Vector2 terrainPixel, ref VD_Quad checkPaintingQuad,  int spacing){

		int widthPixels = (int)(checkPaintingQuad.width * worldToTerrainPixelFactor.x);
		int heightPixels = (int)(checkPaintingQuad.height * worldToTerrainPixelFactor.y);
		
		int corrLeftX = CorrectX((int) (terrainPixel.x-widthPixels/2));
		int corrRightX = CorrectX((int) (terrainPixel.x+widthPixels/2));
		int corrBottomY = CorrectY((int) (terrainPixel.y-heightPixels/2));
		int corrTopY = CorrectY((int) (terrainPixel.y+heightPixels/2));
		
		int numPixels=0;

		for(int j=corrBottomY; j<= corrTopY; j+=spacing){
			for(int i=corrLeftX; i<= corrRightX; i+=spacing){
				if(terrainReader.GetTerrainColor(i,j)== colorToCheck){
					numPixels+=spacing*spacing;
					
					if(numPixels>=requiredNumberOfPaintings){
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Column counterpart of FindCurrentRowsBlock, but it clamps both coordinates first, so any
	/// input indexes a valid column.
	/// </summary>
	private int FindCurrentColumnsBlock(int x, int y){
		int j,a;
		bool found=false;
		
		if(x<0){
			x=0;
		}
		
		if(x>GetWidthInPixels()-1){
			x= GetWidthInPixels()-1;
		}
		
		if(y<0){
			y=0;
		}
		
		if(y>GetHeightInPixels()-1){
			y= GetHeightInPixels()-1;
		}
		
		j=0;
		while(!found && j< terrainReader.terrainInfo.columns[x].l.Length){
			a=terrainReader.terrainInfo.columns[x].l[j].end-y;
			found = a>=0;
			j++;
		}
		return j-1;
	}
	
	public Vector3 GetMaxPosition(){
		return quad.topRight;
	}
	
	public Vector3 GetMinPosition(){
		return quad.bottomLeft;
	}

	private bool FitsTerrainLine(int x, int y, int objectWidth, int xleft, int xright, out TerrainColor colorCollisionPixel){
		Vector2 colorCollisionPixel2;
		
		return FitsTerrainLine(x,y,objectWidth, xleft, xright, out colorCollisionPixel, out colorCollisionPixel2);
	}

	/// <summary>
	/// Tests whether row y is free for an object spanning xleft…xright, scanning non-'w' runs from
	/// the one containing x. A run over x, or starting no further than xright, blocks; a run within
	/// half the object width beyond the span leaves the row free but reports that run's edge as the
	/// nearest obstacle pixel.
	/// </summary>
	private bool FitsTerrainLine(int x, int y, int objectWidth, int xleft, int xright, out TerrainColor colorCollisionPixel, out Vector2 colorCollisionPixelPosition){
		
		int rowLastBlockIndex=FindCurrentRowsBlock(x,y);

		colorCollisionPixelPosition= Vector2.zero;
		
		do{
			TerrainBit terrainBit = terrainReader.terrainInfo.rows[y].l[rowLastBlockIndex];
			
			if(terrainBit.color!='w'){
				if(terrainBit.origin<=x && x<=terrainBit.end){
					colorCollisionPixel=  (TerrainColor) terrainBit.color;
					colorCollisionPixelPosition.x = x;
					colorCollisionPixelPosition.y = y;
					
					return false;
				}
				if(terrainBit.origin>x){
						if(terrainBit.origin<=xright){
							colorCollisionPixel=  (TerrainColor) terrainBit.color;
							colorCollisionPixelPosition.x = x;
							colorCollisionPixelPosition.y = y;
							
							return false;
						}else if(terrainBit.origin<=xright+objectWidth/2){
							colorCollisionPixel=  TerrainColor.White;
							colorCollisionPixelPosition.x = terrainBit.origin;
							colorCollisionPixelPosition.y = y;
							
							return true;
						}else{
							// A run farther right than that cannot matter, so the index jumps to
							// the end to stop the scan.
							rowLastBlockIndex=terrainReader.terrainInfo.rows[y].l.Length;
						}
				}else{
						if(terrainBit.end>=xleft){
							colorCollisionPixel =  (TerrainColor) terrainBit.color;
							colorCollisionPixelPosition.x = x;
							colorCollisionPixelPosition.y = y;
							
							return false;
						}else if(terrainBit.end>=xleft-objectWidth/2){
							colorCollisionPixel = TerrainColor.White;
							colorCollisionPixelPosition.x = terrainBit.end;
							colorCollisionPixelPosition.y = y;
							
							return true;
						}
					}
			}
			
			rowLastBlockIndex++;
		}while(rowLastBlockIndex<terrainReader.terrainInfo.rows[y].l.Length);
		
			// After the scan, x or either half-width offset lying inside the span reports blocked
			// with colour White; CheckFloor ignores White collisions, while CheckRoof counts any
			// blocked row.
			if((x>=xleft && x<=xright) || (x+objectWidth/2>=xleft && x+objectWidth/2<=xright) || (x-objectWidth/2>=xleft && x-objectWidth/2<=xright)){
			
				colorCollisionPixel = TerrainColor.White;
				colorCollisionPixelPosition.x = x;
				colorCollisionPixelPosition.y = y;
				
				return false;
			}
		
		colorCollisionPixel=TerrainColor.White;
		
		return true;
	}
	
	/// <summary>
	/// Scans upward from the head row (feet plus object height) toward y1 plus height, counting
	/// free rows, and reports the first blocking row along with the angle of that terrain's
	/// underside.
	/// </summary>
	public bool CheckRoof(int x, int y0, int y1, float objectWidth, float objectHeight, out int roofTerrainAngle, out TerrainColor colorCollision, out float terrainH, out int pixelH, out Vector2 colorCollisionPixel){
		
		colorCollisionPixel = Vector2.zero;

		int j;
		
		int objectHeightPixel = (int)(objectHeight*worldToTerrainPixelFactor.y);
		
		x = CorrectX(x);
		y0 = CorrectY(y0+objectHeightPixel);
		y1 = CorrectY(y1+objectHeightPixel);		
		
		colorCollision=TerrainColor.White;
		
		// The object is treated as two pixels narrower; a negative result becomes 1. For example,
		// 0.2 units × 51.2 = 10, minus 2 is 8, so the span is x-4…x+4.
		int objectWidthPixel =(int) (objectWidth*worldToTerrainPixelFactor.x)-2;
		
		if(objectWidthPixel<0){
			objectWidthPixel=1;
		}
		
		int xleft = x-objectWidthPixel/2;
		int xright = x+objectWidthPixel/2;
		
		int xleftCorr = x-objectWidthPixel/2;
		xleftCorr = CorrectX(xleftCorr);
		
		int xleft2 = xleftCorr;
		
		pixelH = y0;
		
		bool collision=false;
		
		for(j=y0; j<=y1 &&!collision && j>=0 && j< terrainReader.currentHeight ; j++){
			collision = !FitsTerrainLine(xleftCorr,j, objectWidthPixel, xleft, xright, out colorCollision, out colorCollisionPixel);
			
			if(!collision){
				pixelH =pixelH+1;
			}
		}
		
		// The angle is read just below the row above the last free one, from the left end of the
		// object.
		roofTerrainAngle = GetTerrainAngleBottom(xleft2, pixelH+1);
		
		// Converts the head position back to feet level: object height plus one row is subtracted.
		pixelH = pixelH-objectHeightPixel-1;
				
		terrainH = CalculateTerrainH(pixelH);
		
		return collision;
	}
	
	//Como CheckRoof, pero bajando: busca el suelo entre y0 e y1 bajo el objeto. En blanco no hay colisión.
	public bool CheckFloor(int x, int y0, int y1, float objectWidth, float objectHeight, bool isGrounded, int maxAngleHeight, out TerrainColor colorCollision, out float terrainH, out int pixelH, out int terrainAngle, out bool isAtBorderLeft, out bool isAtBorderRight, out Vector2 colorCollisionPixel, out bool isSlidingLeft, out bool isSlidingRight){
		
		colorCollisionPixel = Vector2.zero;
		
		int j;
		
		x = CorrectX(x);
		y0 = CorrectY(y0);
		y1 = CorrectY(y1);
		
		colorCollision=TerrainColor.White;
		
		int objectWidthPixel =(int) (objectWidth*worldToTerrainPixelFactor.x)-2;
		
		if(objectWidthPixel<0){
			objectWidthPixel=1;
		}
		
		int xleft = x-objectWidthPixel/2;
		int xright = x+objectWidthPixel/2;
		
		int xleftCorr = x-objectWidthPixel/2;
		xleftCorr = CorrectX(xleftCorr);
		
		pixelH = y0;
		
		bool collision=false;
		
		for(j=y0; j>=y1 &&!collision && j>=0 && j< terrainReader.currentHeight ; j--){
			collision = !FitsTerrainLine(xleftCorr,j, objectWidthPixel, xleft, xright, out colorCollision, out colorCollisionPixel) && colorCollision!=TerrainColor.White;
			
			if(!collision){
				pixelH =pixelH-1;
			}
		}
		
		//Si andando ya estábamos dentro del terreno (una pendiente, bajo el centro del objeto), subimos hasta salir, como mucho maxAngleHeight pixeles.
		if(collision && isGrounded && pixelH==y0 && terrainReader.terrainInfo.columns[x].l[FindCurrentColumnsBlock(x,y0)].color!='w'){
			TerrainColor colorCollisionAbove;
			Vector2 colorCollisionPixelAbove;
			
			// Climbs at most maxAngleHeight rows above y0 while the row above stays blocked by a
			// non-white run, keeping the colour and pixel of the highest blocked row.
			while(pixelH<y0+maxAngleHeight && pixelH+1< terrainReader.currentHeight && !FitsTerrainLine(xleftCorr,pixelH+1, objectWidthPixel, xleft, xright, out colorCollisionAbove, out colorCollisionPixelAbove) && colorCollisionAbove!=TerrainColor.White){
				pixelH =pixelH+1;
				colorCollision = colorCollisionAbove;
				colorCollisionPixel = colorCollisionPixelAbove;
			}
		}
		
		// The angle comes from the centre column; if that pixel is free, the run below supplies
		// it.
		terrainAngle = GetTerrainAngleTopSearchingForBlack(x, pixelH+1);
		
		// pixelH becomes the first free row above the floor, and terrainH is its world height.
		pixelH = pixelH+1;
		
		terrainH = CalculateTerrainH(pixelH);
		
		//En un borde el suelo solo está bajo uno de los lados del objeto: isAtBorderLeft si está bajo el izquierdo.
		bool floorLeft = collision && HasFloorUnder(xleft, pixelH-1, maxAngleHeight);
		bool floorRight = collision && HasFloorUnder(xright, pixelH-1, maxAngleHeight);
		
		isAtBorderLeft = floorLeft && !floorRight;
		isAtBorderRight = floorRight && !floorLeft;
		
		//Colgando de un borde que cae en pendiente, el objeto resbala hacia el hueco.
		isSlidingRight = isAtBorderLeft && NearAnglesAreSlope(Direction.Left, CorrectX(xleft), pixelH);
		isSlidingLeft = isAtBorderRight && NearAnglesAreSlope(Direction.Right, CorrectX(xright), pixelH);
		
		return collision;
	}
	
	//Avanzando hacia la derecha de x0 a x1 con los pies en y: devuelve si se puede avanzar y si no, hasta dónde (terrainX, pixelX) y contra qué.
	public bool CanAdvanceRight(int x0, int x1, int y, bool isGrounded, int maxAngleHeight, float maxTerrainAngle, float objectWidth, float objectHeight, out float terrainX, out int pixelX, out TerrainColor colorCollision, out bool isLessThanQuarterHeightCollisionAux, out bool isLessThanQuarterHeightCollision, out bool isLessThanQuarterHeightCollisionTop, out Vector2 colorCollisionPixel){
		
		colorCollisionPixel = Vector2.zero;
		
		int i;
		
		int objectWidthPixel =(int) (objectWidth*worldToTerrainPixelFactor.x)-2;
		
		if(objectWidthPixel<0){
			objectWidthPixel=1;
		}
		
		int objectHeightPixel = (int)(objectHeight*worldToTerrainPixelFactor.y);
		
		y = CorrectY(y);
		int ytop = CorrectY(y+objectHeightPixel);
		
		x0 = CorrectX(x0+objectWidthPixel/2);
		x1 = CorrectX(x1+objectWidthPixel/2);
		
		colorCollision=TerrainColor.White;
		
		pixelX = x0;
		
		bool collision=false;
		int wallTop=y;
		int wallAngle=0;
		
		for(i=x0; i<=x1 &&!collision; i++){
			collision = !FitsTerrainColumn(i, y, ytop, isGrounded, maxAngleHeight, maxTerrainAngle, out colorCollision, out colorCollisionPixel, out wallTop, out wallAngle);
			
			if(!collision){
				pixelX =pixelX+1;
			}
		}
		
		// Converts the last reached column back to a centre. With x0 100 and an 8-pixel width the
		// scan starts at 104; if 104 and 105 are free and 106 blocks, pixelX is 106 and 106 - 4 -
		// 1 gives 101.
		pixelX = pixelX-objectWidthPixel/2-1;
		
		terrainX = CalculateTerrainX(pixelX);
		
		// With an object height of 40 pixels, a wall topping out less than 10 pixels above the
		// feet counts as low, and low plus an angle below maxTerrainAngle as climbable; a first
		// collision pixel more than 30 above the feet flags a head-level hit.
		isLessThanQuarterHeightCollisionAux = collision && wallTop-y < objectHeightPixel/4;
		isLessThanQuarterHeightCollision = isLessThanQuarterHeightCollisionAux && Mathf.Abs(wallAngle) < maxTerrainAngle;
		isLessThanQuarterHeightCollisionTop = collision && colorCollisionPixel.y-y > objectHeightPixel*3/4;
		
		return !collision;
	}
	
	//Como CanAdvanceRight, hacia la izquierda.
	public bool CanAdvanceLeft(int x0, int x1, int y, bool isGrounded, int maxAngleHeight, float maxTerrainAngle, float objectWidth, float objectHeight, out float terrainX, out int pixelX, out TerrainColor colorCollision, out bool isLessThanQuarterHeightCollisionAux, out bool isLessThanQuarterHeightCollision, out bool isLessThanQuarterHeightCollisionTop, out Vector2 colorCollisionPixel){
		
		colorCollisionPixel = Vector2.zero;
		
		int i;
		
		int objectWidthPixel =(int) (objectWidth*worldToTerrainPixelFactor.x)-2;
		
		if(objectWidthPixel<0){
			objectWidthPixel=1;
		}
		
		int objectHeightPixel = (int)(objectHeight*worldToTerrainPixelFactor.y);
		
		y = CorrectY(y);
		int ytop = CorrectY(y+objectHeightPixel);
		
		// Mirrors CanAdvanceRight from the left edge, and the result is shifted right by half
		// width plus one to return a centre.
		x0 = CorrectX(x0-objectWidthPixel/2);
		x1 = CorrectX(x1-objectWidthPixel/2);
		
		colorCollision=TerrainColor.White;
		
		pixelX = x0;
		
		bool collision=false;
		int wallTop=y;
		int wallAngle=0;
		
		for(i=x0; i>=x1 &&!collision; i--){
			collision = !FitsTerrainColumn(i, y, ytop, isGrounded, maxAngleHeight, maxTerrainAngle, out colorCollision, out colorCollisionPixel, out wallTop, out wallAngle);
			
			if(!collision){
				pixelX =pixelX-1;
			}
		}
		
		pixelX = pixelX+objectWidthPixel/2+1;
		
		terrainX = CalculateTerrainX(pixelX);
		
		isLessThanQuarterHeightCollisionAux = collision && wallTop-y < objectHeightPixel/4;
		isLessThanQuarterHeightCollision = isLessThanQuarterHeightCollisionAux && Mathf.Abs(wallAngle) < maxTerrainAngle;
		isLessThanQuarterHeightCollisionTop = collision && colorCollisionPixel.y-y > objectHeightPixel*3/4;
		
		return !collision;
	}
	
	//Mira si la columna x está libre entre y0 e y1. Si no, devuelve el primer pixel de terreno desde abajo, su color, y la altura y el ángulo
	//de arriba de ese terreno. Yendo por el suelo, una pendiente suave que sale de los pies (menos de maxAngleHeight y de maxTerrainAngle) no para.
	private bool FitsTerrainColumn(int x, int y0, int y1, bool isGrounded, int maxAngleHeight, float maxTerrainAngle, out TerrainColor colorCollisionPixel, out Vector2 colorCollisionPixelPosition, out int terrainTop, out int terrainAngle){
		
		TerrainBit[] column = terrainReader.terrainInfo.columns[x].l;
		
		// Finds the run containing the feet; a 'w' run reaching the head row means the column is
		// free, otherwise the scan moves to the run above it.
		int j=FindCurrentColumnsBlock(x,y0);
		
		colorCollisionPixelPosition = Vector2.zero;
		terrainTop = y0;
		terrainAngle = 0;
		
		if(column[j].color=='w'){
			if(column[j].end>=y1){
				colorCollisionPixel = TerrainColor.White;
				
				return true;
			}
			j++;
		}
		
		colorCollisionPixel = (TerrainColor) column[j].color;
		colorCollisionPixelPosition.x = x;
		// The collision pixel is the run's start, or the feet row if the run begins below them.
		colorCollisionPixelPosition.y = column[j].origin>y0 ? column[j].origin : y0;
		
		int k=j;
		// Walks up through contiguous non-'w' runs so the height and top angle come from the
		// highest run of that stack.
		while(k+1<column.Length && column[k+1].color!='w'){
			k++;
		}
		terrainTop = column[k].end;
		terrainAngle = column[k].angleTop;
		
		// For example, with maxAngleHeight 6, a grounded object whose column top is 4 pixels above
		// its feet, with a shallow top angle, passes through.
		if(isGrounded && column[j].origin<=y0 && terrainTop-y0<maxAngleHeight && Mathf.Abs(terrainAngle)<maxTerrainAngle){
			colorCollisionPixel = TerrainColor.White;
			
			return true;
		}
		
		return false;
	}
	
	//Hay suelo bajo el pixel x si en su columna hay terreno en y o como mucho maxAngleHeight pixeles más abajo.
	private bool HasFloorUnder(int x, int y, int maxAngleHeight){
		x = CorrectX(x);
		y = CorrectY(y);
		
		int j=FindCurrentColumnsBlock(x,y);
		
		TerrainBit terrainBit = terrainReader.terrainInfo.columns[x].l[j];
		
		// Also true when the pixel lies in an empty run that began fewer than maxAngleHeight rows
		// below it and a lower run exists beneath that run.
		return terrainBit.color!='w' || (j>0 && y-terrainBit.origin<maxAngleHeight);
	}
	
	/// <summary>
	/// Samples nearAnglesUsedToDetectSliding columns around x (with 4 samples: x+2, x+1, x, x-1)
	/// and returns true only if every top angle is at most -maxTerrainAngle for Left, or at least
	/// maxTerrainAngle for Right; with zero samples it returns true.
	/// </summary>
	public bool NearAnglesAreSlope(Direction direction, int x, int y){
		if(direction == Direction.Left){
			for(int i =0;i<physicsManager.nearAnglesUsedToDetectSliding; i++){
				int terrainAngle = GetTerrainAngleTopSearchingForBlack(x + physicsManager.nearAnglesUsedToDetectSliding/2 - i, y);
				if(terrainAngle > -physicsManager.maxTerrainAngle){
					return false;
				}
			}
		}else if(direction == Direction.Right){
			for(int i=0;i<physicsManager.nearAnglesUsedToDetectSliding; i++){
				int terrainAngle = GetTerrainAngleTopSearchingForBlack(x - physicsManager.nearAnglesUsedToDetectSliding/2 + i, y);
				if(terrainAngle < physicsManager.maxTerrainAngle){
					return false;
				}
			}
		}
		
		return true;
	}

	/// <summary>
	/// Reads the run at the pixel just below (x, y), clamped, returning its bottom angle or 0 when
	/// that run is empty.
	/// </summary>
	private int GetTerrainAngleBottom(int x, int y){
		x= CorrectX(x);
		y=CorrectY(y-1);
		
		int j=FindCurrentColumnsBlock(x,y);
		
		TerrainBit terrainBit = terrainReader.terrainInfo.columns[x].l[j];
		
		if(terrainBit.color == 'w'){
			return 0;
		}
		
		return terrainBit.angleBottom;

	}
	
	private int GetTerrainAngleTop(int x, int y){
		
		x= CorrectX(x);
		y=CorrectY(y-1);
		
		int j=FindCurrentColumnsBlock(x,y);
		
		TerrainBit terrainBit = terrainReader.terrainInfo.columns[x].l[j];
		
		if(terrainBit.color == 'w'){
			return 0;
		}
		
		return terrainBit.angleTop;

	}
	
	/// <summary>
	/// Like GetTerrainAngleTop, but an empty pixel falls back to the run below it, and returns 0
	/// only when there is none.
	/// </summary>
	private int GetTerrainAngleTopSearchingForBlack(int x, int y){
		x= CorrectX(x);
		y=CorrectY(y-1);
		
		int j=FindCurrentColumnsBlock(x,y);
		
		TerrainBit terrainBit = terrainReader.terrainInfo.columns[x].l[j];
		
		if(terrainBit.color == 'w'){
			
			if(j == 0){
				return 0;
			}
			
			terrainBit = terrainReader.terrainInfo.columns[x].l[j-1];
			
			return terrainBit.angleTop;
		}
		
		return terrainBit.angleTop;
	}

	/// <summary>
	/// Inverse of the pixel mapping without PaintBrush's one-pixel offset: for a 512-pixel terrain,
	/// pixel 256 maps to transform.position.x.
	/// </summary>
	public float CalculateTerrainX(int pixelX){
		return transform.position.x+(pixelX-GetWidthInPixels()/2)*terrainPixelToWorldFactor.x;
	}

	public float CalculateTerrainH(int pixelH){
		return transform.position.y+(pixelH-GetHeightInPixels()/2)*terrainPixelToWorldFactor.y;
	}
	
	public TerrainColor GetColor(int x, int y){
		return terrainReader.GetTerrainColor(x,y);
	}
	
	public void ForceLoadEntireTerrain(){
		if(terrainReader!=null){
			terrainReader.ForceLoadEntireTerrain();
		}
	}
	
	public void SetTextureReader(TerrainTextureReader reader){
		terrainReader = reader;
	}

	/// <summary>
	/// Runs once per frame: the painter advances its paintings, then the brown flag moves one frame
	/// back.
	/// </summary>
	private void Update(){
		terrainPainter.UpdatePaintings();
		hasPaintedBrownLastFrame=hasPaintedBrown;
		hasPaintedBrown=false;
	}
	
	public void DeletePaintings(){
		DeletePaintings(false);
	}

	/// <summary>
	/// Restores the reader's original colours only when this terrain was painted or force is set,
	/// but marks the terrain modified in every case.
	/// </summary>
	public void DeletePaintings(bool force){
		if(terrainReader!=null){
			if(hasBeenPainted || force){
				terrainReader.RestoreTerrainColor();
				
				hasBeenPainted=false;
			}
		}
		terrainModifiedSinceLastDebugUpdate=true;
	}

	//Sin querer le he quitado la condición de startRead. Lo que pasaba es que siempre devolvia false, por lo tanto no se ejecutaba la parte
	//de comprobar si se ha pintado en la zona del robot para activar la pintura y al final dejabamos de pintar manualmente en la pantalla
	//dejebamos de pintar. Esto hacia que solo funcionasen los pintados con vibración.
	public bool PaintTouch(int x, int y, bool newLine, bool hasTouchedPaintableZoneLastTimePaintedThisTerrain, ref TerrainColor paintSpriteColor, TerrainColor lastSpriteColor){
		int paintedPixels=0;
		bool hasTouchedPaintableZone=false;
		// Since && binds tighter than ||, painting happens when backgrounds were activated last
		// frame, when a HUD element is pressed, or when the pixel changed, the reader is loaded
		// and the move from the last paintable point exceeds minPaintDisplacement on either axis.
		if(gameWorldManager.HasActivatedBackGorundsLastFrame() || hudTerrainPainter.isElementPressDown() || (lastX!=x || lastY!=y) && IsReaded() && (Mathf.Abs(lastPaintableX - x)> brushManager.minPaintDisplacement || Mathf.Abs(lastPaintableY - y) > brushManager.minPaintDisplacement)){
			firstRemovePaintThisFrame=true;
			
            // A jump longer than maxBrushDistancePerFrame in world units starts a new line, so
            // only a single stamp lands at the new point instead of a segment from the old one.
            newLine = newLine || Vector2.Distance(new Vector2(x * terrainPixelToWorldFactor.x, y * terrainPixelToWorldFactor.y), new Vector2(lastX * terrainPixelToWorldFactor.x, lastY * terrainPixelToWorldFactor.y)) > brushManager.maxBrushDistancePerFrame;

			if(newLine){
				paintedPixels = PaintLine(x, y, x,  y, out hasTouchedPaintableZone, ref paintSpriteColor);
			}else{
				paintedPixels = PaintLine(lastX, lastY, x,  y, out hasTouchedPaintableZone, ref paintSpriteColor);	
			}
			
			// After erasing, a full repaint limited to the erased area runs if physics pixels were
			// removed; otherwise only marked auto paints are redrawn within totalRemovePaintQuad.
			if(brushManager.GetSelectedBrush().paintColor == TerrainColor.Black){
				if(paintedPixels>0){
					RepaintAll(true,true);
				}else{
					VD_Quad enormousQuad = totalRemovePaintQuad;
					gameWorldManager.RepaintMarkedAutoPaints(this, ref enormousQuad);
				}
			}
			
			hasPaintedBrown = brushManager.GetSelectedBrush().paintColor == TerrainColor.Brown && paintedPixels>0;
		}else{	
			// A skipped frame reports the previous result and keeps the last sprite colour unless
			// a new line was requested.
			if(!newLine){
				paintSpriteColor = lastSpriteColor;
			}

			return hasTouchedPaintableZoneLastTimePaintedThisTerrain;
		}
		
		if(hasTouchedPaintableZone){
			lastPaintableX = x;
			lastPaintableY = y;
		}

		lastX = x;
		lastY = y;
		
		// lastX and lastY were just set to x and y, so the second clause reduces to the previous
		// call's touch result.
		return hasTouchedPaintableZone || (hasTouchedPaintableZoneLastTimePaintedThisTerrain && lastX==x && lastY==y);
	}

	public int RepaintAll(bool usePaintings, bool onlyRemovedPaintQuad){
		return RepaintAll(usePaintings,  onlyRemovedPaintQuad , totalRemovePaintQuad);
	}

	/// <summary>
	/// Repaints in a fixed order: marked auto paints, the painter's paintings against the reader,
	/// the terrain's auto paints, border removal (whose removed pixel count is returned), then
	/// removal of overlapped paints. The area is either the given erase quad or the whole terrain.
	/// </summary>
	public int RepaintAll(bool usePaintings, bool onlyRemovedPaintQuad, VD_Quad totalRemovePaintQuadToRepaint){
		int removedPixels=0;
		
		VD_Quad checkRepaintQuad;
		
		if(onlyRemovedPaintQuad){
			checkRepaintQuad = totalRemovePaintQuadToRepaint;
		}else{
			checkRepaintQuad = quad;
		}
		
		VD_Quad notUsedQuad = VD_Quad.NotInitialized;
		gameWorldManager.RepaintMarkedAutoPaints(this, ref notUsedQuad);

		if(terrainReader!=null)
		{	
            VD_Quad notUsedQuad2;
            if (onlyRemovedPaintQuad)
            {
                notUsedQuad2 = checkRepaintQuad;
            }else{
                // NotInitialized is passed for a whole-terrain repaint, while border and overlap
                // removal receive the full quad instead.
                notUsedQuad2 = VD_Quad.NotInitialized;
            }
			terrainPainter.RepaintPaintings(worldToTerrainPixelFactor, terrainPixelToWorldFactor, quad, ref terrainReader, ref notUsedQuad2);
			
			terrainModifiedSinceLastDebugUpdate=true;
			
		    gameWorldManager.RepaintAutoPaintsOfTerrain(this, ref notUsedQuad2);
            
            VD_Quad notUsedQuad4;
            if (onlyRemovedPaintQuad)
            {
                notUsedQuad4 = checkRepaintQuad;
            }else{
                notUsedQuad4 = quad;
            }
            // The bottom-left world corner, position minus half the scale, lets the painter map
            // its quads onto reader pixels.
            removedPixels = terrainPainter.RemoveBorders(worldToTerrainPixelFactor, terrainPixelToWorldFactor, new Vector2(transform.position.x - transform.localScale.x * 0.5f, transform.position.y - transform.localScale.y * 0.5f), ref terrainReader, notUsedQuad4, false);
			
			terrainPainter.RemoveOverlappedPaints(usePaintings, worldToTerrainPixelFactor, terrainPixelToWorldFactor, new Vector2(transform.position.x - transform.localScale.x * 0.5f, transform.position.y - transform.localScale.y * 0.5f), ref terrainReader, notUsedQuad4, false);
		}
		return removedPixels;
	}
	
	public void EndCurrentPaint(){
		terrainPainter.EndCurrentPaint(true);
	}
	
	/// <summary>
	/// Walks a Bresenham line from (x0, y0) to (x1, y1) and stamps the selected brush every
	/// pixelSeparation steps; the counter starts full, so the first point is always stamped, but
	/// the endpoint only when the counter has reached the separation.
	/// </summary>
	public int PaintLine(int x0, int y0, int x1, int y1, out bool hasTouchedPaintableZone, ref TerrainColor paintSpriteColor){
		
		hasTouchedPaintableZone=false;
		
		float dx;
		float dy;
		
		bool hasTouchedPaintableZoneThisInstance=false;

		int paintedPixels=0;
		
		// Spacing scales with brush width and with the texture's size relative to the maximum;
		// factor 10, width 0.5 and a 512 of 1024 texture give 2.5, truncated to 2, and a result of
		// 0 stamps every pixel.
		int pixelSeparation = (int)(brushManager.GetSelectedBrushSeparationFactor()*brushManager.brushWidth * ( ( (float) terrainReader.currentWidth) / ((float) physicsManager.maxTerrainTextureSize)  ) );
		
		dx = Mathf.Abs(x1 - x0);
		dy = Mathf.Abs(y1 - y0);

		float sx;
		float sy;
		
		if(x0<x1){
		  sx=1;
		}else{
		  sx=-1;
		}
		
		if(y0<y1){
		  sy=1;
		}else{
		  sy=-1;
		}
		// From (0,0) to (3,1): dx 3, dy 1, err 2, and the steps visit (1,0), (2,1) and (3,1),
		// adjusting x when 2·err exceeds -dy and y when it is below dx.
		float err = dx-dy;
		int currentPixelSeparation=pixelSeparation;
		
		while(true){
			
			if(currentPixelSeparation >= pixelSeparation){
				hasTouchedPaintableZoneThisInstance=false;

				// Line stamps always request vertex animation, always charge paint, and never
				// ignore backgrounds.
				paintedPixels+= PaintBrush(x0,y0,brushManager.GetSelectedBrush(), true, true, out hasTouchedPaintableZoneThisInstance, false, ref paintSpriteColor);
				
				hasTouchedPaintableZone= hasTouchedPaintableZone || hasTouchedPaintableZoneThisInstance;
				
				currentPixelSeparation=0;
			}
			
			if(x0==x1 && y0==y1){
				break;
			}
			
			float  e2 = 2*err;
			
			if(e2 > -dy)
			{
				err = err - dy;
				x0 = x0 + (int) sx;
			}
			
			if(e2 < dx)
			{
				 err = err + dx;
				 y0 = y0 + (int) sy;
			}
			currentPixelSeparation++;
		} 
		
		return paintedPixels;
	}
}
