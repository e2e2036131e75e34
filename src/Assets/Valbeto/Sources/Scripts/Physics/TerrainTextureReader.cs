/*
 * Decodes a terrain's physics texture into a grid with one char per pixel, then drives the
 * step-by-step load that turns that grid into collision data. Each char stores a TerrainColor in
 * its tens digit and a TerrainBorder in its units digit. After Initialize and SetCurrentTerrain,
 * repeated ReadNextBlock calls advance a state machine: read pixel rows, mark border pixels, flag
 * terrain ends, let TerrainInfo build physics and angles, then ask the physics manager to repaint,
 * which ends in OK. The painting helpers later edit the same grid and tell TerrainInfo which
 * rectangle to refresh.
 */
using System;
using UnityEngine;
public enum TerrainReaderState{
	Empty,
	OK,
	ReadingTexture,
	CalculatingBorders,
	CalculatingTerrainEnds,
	GeneratePhysics,
	CalculatingAngles,
	Repainting
}
public class TerrainTextureReader{
	public TerrainInfo terrainInfo;
	public VD_PhysicsManager physicsManager;
	/// <summary>
	/// -1 means no terrain is assigned; SetEmpty sets it back to -1.
	/// </summary>
	private int currentTerrainId=-1;
	//auxiliares
	protected char[] terrainChared;
	public int currentWidth;
	public int currentHeight;
	//Estado de lectura
	private TerrainReaderState state;
	/// <summary>
	/// Number of pixel rows processed per ReadNextBlock step; Initialize copies it from the physics
	/// manager.
	/// </summary>
	private int blockSize=1;
	//leyendo
	private int whereImY=0;
	//lo que se lee
	public Texture2D currentTerrainTexture;
	//lecturas finalizadas
	private bool hasFinishedReadingTexture=false;
	private bool hasFinishedCalculatingBorders=false;
	private bool hasFinishedCalculatingTerrainEnds=false;

	public TerrainTextureReader(){
	}
	/// <summary>
	/// Order matters here. The manager must be set before InitializeMats reads its maximum size,
	/// and terrainInfo must exist before FlushRead calls into it. SetEmpty runs first so that
	/// FlushRead leaves the state at Empty.
	/// </summary>
	public void Initialize(VD_PhysicsManager pm){
		this.physicsManager=pm;
		InitializeMats();
		terrainInfo=new TerrainInfo();
		this.terrainInfo.textureReader=this;
		terrainInfo.Initialize(this.physicsManager.maxTerrainTextureSize,this.physicsManager.maxTerrainTextureSize);
		blockSize=this.physicsManager.blockSize;
		terrainInfo.chargeBlockSize=this.physicsManager.blockSize;
		SetEmpty();
		FlushRead();
	}
	/// <summary>
	/// Clamps both corners of a rectangle into [0,currentWidth-1] and [0,currentHeight-1]. A min
	/// value above the range is pulled to the last index rather than rejected.
	/// </summary>
	protected void CheckMinAndMax(ref int minX,ref int maxX,ref int minY,ref int maxY){
		if(minX<0){minX=0;}
		if(minY<0){minY=0;}
		if(minX>currentWidth-1){minX=currentWidth-1;}
		if(minY>currentHeight-1){minY=currentHeight-1;}
		
		if(maxX<0){maxX=0;}
		if(maxY<0){maxY=0;}
		if(maxX>currentWidth-1){maxX=currentWidth-1;}
		if(maxY>currentHeight-1){maxY=currentHeight-1;}
	}

	/// <summary>
	/// Reads the units digit, so digits 8 and 9 fall back to NoBorder. Example: char 36 gives 6,
	/// which is TerrainEnd.
	/// </summary>
	public static TerrainBorder CharToTerrainBorder(char c){
		switch(c%10){
		case 0:return TerrainBorder.Border;
		case 1:return TerrainBorder.NoBorder;
		case 2:return TerrainBorder.NoPhysicsEffectBorder;
		case 3:return TerrainBorder.NoPhysicsEffectNoBorder;
		case 4:return TerrainBorder.NoPhysicsEffectTerrainEnd;
		case 5:return TerrainBorder.NoPhysicsEffectTerrainEndBorder;
		case 6:return TerrainBorder.TerrainEnd;
		case 7:return TerrainBorder.TerrainEndBorder;
		default:return TerrainBorder.NoBorder;
		}
	}
	
	/// <summary>
	/// Encodes a cell as color*10+border. For example, Red (30) with TerrainEnd (6) gives char 36.
	/// Unknown values fall back to White and NoBorder. CharToTerrainColor and CharToTerrainBorder
	/// reverse the encoding.
	/// </summary>
	public static char TerrainColorToChar(TerrainColor terrainColor,TerrainBorder terrainBorder){
		int value;
		int value2;
		switch(terrainBorder){
		case TerrainBorder.Border:value2=0;break;
		case TerrainBorder.NoBorder:value2=1;break;
		case TerrainBorder.NoPhysicsEffectBorder:value2=2;break;
		case TerrainBorder.NoPhysicsEffectNoBorder:value2=3;break;
		case TerrainBorder.NoPhysicsEffectTerrainEnd:value2=4;break;
		case TerrainBorder.NoPhysicsEffectTerrainEndBorder:value2=5;break;
		case TerrainBorder.TerrainEnd:value2=6;break;
		case TerrainBorder.TerrainEndBorder:value2=7;break;
		default:value2=1;break;
		}
		
		switch(terrainColor){
		case TerrainColor.White:value=0;break;
		case TerrainColor.Black:value=10;break;
		case TerrainColor.Blue:value=20;break;
		case TerrainColor.Red:value=30;break;
		case TerrainColor.Yellow:value=40;break;
		case TerrainColor.Green:value=50;break;
		case TerrainColor.Brown:value=60;break;
		case TerrainColor.NonTraspasableNonPaintable:value=70;break;
		case TerrainColor.Object:value=80;break;
		default:value=0;break;
		}
		return (char)(value+value2);
	}
	/// <summary>
	/// Reads the tens digit, so chars of 90 and above fall back to White.
	/// </summary>
	public static TerrainColor CharToTerrainColor(char c){
		switch(c/10){
		case 0:return TerrainColor.White;
		case 1:return TerrainColor.Black;
		case 2:return TerrainColor.Blue;
		case 3:return TerrainColor.Red;
		case 4:return TerrainColor.Yellow;
		case 5:return TerrainColor.Green;
		case 6:return TerrainColor.Brown;
		case 7:return TerrainColor.NonTraspasableNonPaintable;
		case 8:return TerrainColor.Object;
		default:return TerrainColor.White;
		}
	}
	/// <summary>
	/// NonTraspasableNonPaintable is never paintable. White is paintable only when its border is
	/// one of the four NoPhysicsEffect variants. Every other color is paintable.
	/// </summary>
	public static bool IsGraphicsPaintable(TerrainColor c,TerrainBorder b){
		if(c==TerrainColor.NonTraspasableNonPaintable){return false;}
		if(c==TerrainColor.White){
			if(b!=TerrainBorder.NoPhysicsEffectBorder &&
			   b!=TerrainBorder.NoPhysicsEffectNoBorder &&
			   b!=TerrainBorder.NoPhysicsEffectTerrainEnd &&
			   b!=TerrainBorder.NoPhysicsEffectTerrainEndBorder
			   ){return false;}
		}
		return true;
	}
	/// <summary>
	/// Applies the same color and border test as IsGraphicsPaintable.
	/// </summary>
	public static bool IsPhysicsPaintable(TerrainColor c,TerrainBorder b){
		if(c==TerrainColor.NonTraspasableNonPaintable){return false;}
		if(c==TerrainColor.White){
			if(b!=TerrainBorder.NoPhysicsEffectBorder &&
			   b!=TerrainBorder.NoPhysicsEffectNoBorder &&
			   b!=TerrainBorder.NoPhysicsEffectTerrainEndBorder &&
			   b!=TerrainBorder.NoPhysicsEffectTerrainEnd
			   ){return false;}
		}
		return true;
	}
	public static bool IsPhysicsPaintable(char c){
		return IsPhysicsPaintable(TerrainTextureReader.CharToTerrainColor(c),
			TerrainTextureReader.CharToTerrainBorder(c));
	}
	/// <summary>
	/// Indexes the grid directly, so callers must pass coordinates inside the current terrain.
	/// </summary>
	public bool IsPhysicsPaintable(int x,int y){
		return IsPhysicsPaintable(this.terrainChared[x+y*currentWidth]);
	}
	/// <summary>
	/// False only for NoBorder and NoPhysicsEffectNoBorder; every border and terrain-end variant
	/// returns true.
	/// </summary>
	public static bool IsBorderOrTerrainEnd(TerrainBorder b){
		return b!=TerrainBorder.NoBorder && b!=TerrainBorder.NoPhysicsEffectNoBorder;
	}
	public static bool IsBorderOrTerrainEnd(char c){
		return IsBorderOrTerrainEnd(TerrainTextureReader.CharToTerrainBorder(c));
	}
	public static bool IsTerrainEnd(char c){
		return IsTerrainEnd(TerrainTextureReader.CharToTerrainBorder(c));
	}
	public static bool IsTerrainEnd(TerrainBorder b){
		return b==TerrainBorder.TerrainEnd 
				|| b==TerrainBorder.TerrainEndBorder
				|| b==TerrainBorder.NoPhysicsEffectTerrainEnd
				|| b==TerrainBorder.NoPhysicsEffectTerrainEndBorder
				;
	}
	/// <summary>
	/// Setting ReadingTexture before FlushRead stops FlushRead from seeing Empty, so the reader
	/// starts again at row 0 on the new texture.
	/// </summary>
	public void SetCurrentTerrain(VD_Terrain terrain){
		this.currentTerrainTexture=terrain.GetPhysicsTexture();
		this.currentTerrainId=terrain.id;
		this.state=TerrainReaderState.ReadingTexture;
		
		this.currentWidth=currentTerrainTexture.width;
		this.currentHeight=currentTerrainTexture.height;
		FlushRead();
	}
	public int RemovePhysicsColors(int minX,int maxX,int minY,int maxY){
		// Passes removeOnlyOneColor as false, so colorToRemove is ignored and every paintable cell
		// in the rectangle is reset.
		return RemovePhysicsColors( minX, maxX, minY, maxY, false, TerrainColor.Black);
	}
	/// <summary>
	/// Clamps the rectangle, then resets each physics-paintable cell to its base color; when
	/// removeOnlyOneColor is true, only cells of colorToRemove are reset. The base color is Black
	/// for the borders Border, NoBorder, TerrainEnd and TerrainEndBorder, and White for the
	/// NoPhysicsEffect variants. Borders are kept. Returns how many cells changed color and
	/// refreshes TerrainInfo over the rectangle.
	/// </summary>
	public int RemovePhysicsColors(int minX,int maxX,int minY,int maxY, bool removeOnlyOneColor, TerrainColor colorToRemove){
		CheckMinAndMax(ref minX,ref maxX,ref minY,ref maxY);
		int repaintCount=0;
		int x;int y;int w;
		TerrainColor terrainColor;
		TerrainBorder border;
		char mask;
		for(x=minX;x<=maxX;x++){
			for(y=minY;y<=maxY;y++){
				w=x+y*currentWidth;
				mask=terrainChared[w];
				terrainColor=CharToTerrainColor(mask);
				border=CharToTerrainBorder(mask);
				if(IsPhysicsPaintable(terrainColor,border)){
					if(terrainColor==colorToRemove || removeOnlyOneColor==false){
						if(border==TerrainBorder.Border 
							|| border==TerrainBorder.NoBorder
							|| border==TerrainBorder.TerrainEnd
							|| border==TerrainBorder.TerrainEndBorder
							){
							terrainChared[w]=TerrainColorToChar(TerrainColor.Black,border);
							// A cell that already had its base color is rewritten but not counted.
							if(terrainColor!=TerrainColor.Black){
								repaintCount++;
							}

						}
						else{
							terrainChared[w]=TerrainColorToChar(TerrainColor.White,border);
							if(terrainColor!=TerrainColor.White){
								repaintCount++;
							}
						}
						
					}
				}
				
			}
		}
		terrainInfo.RefreshLines(minX,maxX,minY,maxY);
		return repaintCount;
	}
	/// <summary>
	/// Applies the same base-color reset as RemovePhysicsColors to every paintable cell, but only
	/// once loading has reached OK. It walks the whole allocated buffer, then refreshes TerrainInfo
	/// over the full terrain.
	/// </summary>
	public void RestoreTerrainColor(){
		if(this.IsReaded()){
			TerrainColor terrainColor;
			TerrainBorder border;
			char mask;
			for(int w=0;w<terrainChared.Length;w++){
				mask=terrainChared[w];
				terrainColor=CharToTerrainColor(mask);
				border=CharToTerrainBorder(mask);
				
				if(IsPhysicsPaintable(terrainColor,border)){
					if(border==TerrainBorder.Border 
						|| border==TerrainBorder.NoBorder
						|| border==TerrainBorder.TerrainEnd
						|| border==TerrainBorder.TerrainEndBorder
						){
						terrainChared[w]=TerrainColorToChar(TerrainColor.Black,border);
						
					}
					else{
						terrainChared[w]=TerrainColorToChar(TerrainColor.White,border);
					}
					
				}
			}
			terrainInfo.RefreshLines(0,currentWidth-1,0,currentHeight-1);
		}
	}
	/// <summary>
	/// Restarts every reading phase. The state becomes Empty if the reader was empty and
	/// ReadingTexture otherwise, and TerrainInfo drops its own progress.
	/// </summary>
	void FlushRead(){
		if(IsEmpty()){state=TerrainReaderState.Empty;}
		else{state=TerrainReaderState.ReadingTexture;}
		whereImY=0;
		hasFinishedReadingTexture=false;
		hasFinishedCalculatingBorders=false;
		hasFinishedCalculatingTerrainEnds=false;
		this.terrainInfo.FlushRead();
	}
	/// <summary>
	/// Allocates the grid once at maxTerrainTextureSize squared, so any terrain up to that size
	/// fits without a new allocation.
	/// </summary>
	void InitializeMats(){
		currentWidth=0;
		currentHeight=0;
		terrainChared=new char[this.physicsManager.maxTerrainTextureSize*
		                       this.physicsManager.maxTerrainTextureSize];
	}
	public TerrainColor GetTerrainColor(int x,int y){
		return CharToTerrainColor(terrainChared[x+y*currentWidth]);
	}
	public TerrainColor GetTerrainColorAndBorder(int x,int y,out TerrainBorder terrainBorder){
		char terrain=terrainChared[x+y*currentWidth];
		terrainBorder=CharToTerrainBorder(terrain);
		return(CharToTerrainColor(terrain));
	}
	/// <summary>
	/// Replaces only the tens digit, so the cell keeps its border, then refreshes TerrainInfo for
	/// that single cell.
	/// </summary>
	public void SetTerrainColor(int x,int y,TerrainColor terrainColor){
		terrainChared[x+y*currentWidth]=TerrainColorToChar(terrainColor,
			TerrainTextureReader.CharToTerrainBorder(terrainChared[x+y*currentWidth]));
		terrainInfo.RefreshLines(x,x,y,y);
	}
	public char GetTerrainSettings(int x,int y){
		return terrainChared[x+y*currentWidth];
	}
	/// <summary>
	/// Row-based phases report whereImY over currentHeight; for example, row 256 of 1024 shows "25
	/// %". The angle phase uses charged columns over currentWidth, and GeneratePhysics asks
	/// TerrainInfo. Other states return an empty string.
	/// </summary>
	public string GetReadingPercentage(){
		switch(state){
		case TerrainReaderState.Empty:
			return "";
		case TerrainReaderState.OK:
			return "";
		case TerrainReaderState.ReadingTexture:
			return ((int)(((float)whereImY/(float)currentHeight)*100)).ToString()+" %";
		case TerrainReaderState.CalculatingBorders:
			return ((int)(((float)whereImY/(float)currentHeight)*100)).ToString()+" %";
		case TerrainReaderState.CalculatingTerrainEnds:
			return ((int)(((float)whereImY/(float)currentHeight)*100)).ToString()+" %";
		case TerrainReaderState.CalculatingAngles:
			return ((int)(((float)terrainInfo.numAngleColumnCharged/(float)currentWidth)*100)).ToString()+" %";
		case TerrainReaderState.GeneratePhysics:
			return this.terrainInfo.GetReadingPercentage();
		case TerrainReaderState.Repainting:
			return "";
		default:
			return "";
		}
	}
	/// <summary>
	/// Calls ReadNextBlock in a loop until the state is OK, without checking the physics manager's
	/// budget.
	/// </summary>
	public void ForceLoadEntireTerrain(){
		if(this.IsEmpty()==false){
			while(this.IsReaded()==false){
				ReadNextBlock();
			}
		}
	}
	/// <summary>
	/// Advances one step of the pipeline ReadingTexture, CalculatingBorders,
	/// CalculatingTerrainEnds, GeneratePhysics, CalculatingAngles, Repainting, OK. Each state moves
	/// on only once its step reports completion. Empty and OK do nothing.
	/// </summary>
	public void ReadNextBlock(){
		switch(state){
		case TerrainReaderState.ReadingTexture:
			ReadNextTextureBlock();
			if(hasFinishedReadingTexture){
				state=TerrainReaderState.CalculatingBorders;
				// Border calculation scans the rows again from the top.
				whereImY=0;
			}
			break;
		case TerrainReaderState.CalculatingBorders:
			CalculateNextBorderBlock();
			if(hasFinishedCalculatingBorders){
				state=TerrainReaderState.CalculatingTerrainEnds;
			}
			break;
		case TerrainReaderState.CalculatingTerrainEnds:
			CalculateNextTerrainEndsBlock();
			if(hasFinishedCalculatingTerrainEnds){
				state=TerrainReaderState.GeneratePhysics;
			}
			break;
		case TerrainReaderState.GeneratePhysics:
			if(this.terrainInfo!=null){
				this.terrainInfo.BackgroundLoad();
				if(this.terrainInfo.IsLoaded()){

					state=TerrainReaderState.CalculatingAngles;
				}
			}
			break;
		case TerrainReaderState.CalculatingAngles:
			if(this.terrainInfo!=null){
				// Needs the level terrain for the current id, whose factor scales angles from
				// world units to terrain pixels.
				this.terrainInfo.CalculateAngles(this.physicsManager.GetLevelTerrain(this.currentTerrainId).worldToTerrainPixelFactor);
				if(terrainInfo.HasCalculatedAngles()){
					state=TerrainReaderState.Repainting;
				}
			}
			break;
		case TerrainReaderState.Repainting:
			physicsManager.PrepareTerrainPaintingsMatrix(this.currentTerrainId);
			state=TerrainReaderState.OK;
			break;
		default:
			break;
		}
	}
	/// <summary>
	/// Returns true when there is nothing to read, because the reader is empty or already OK.
	/// Otherwise it processes blocks while the physics manager allows and returns whether at least
	/// one block ran.
	/// </summary>
	public bool ContinueReading(){

		int blocksReaded=0;
		if(IsEmpty()==false && IsReaded()==false){

			while(IsReaded()==false && physicsManager.CanContinueReading()){
				ReadNextBlock();
				blocksReaded++;
			}
			return blocksReaded>0;
		}
		return true;
	}
	public bool IsAssignedToTerrain(VD_Terrain terrain){
		return this.currentTerrainId==terrain.id;
	}
	public void SetEmpty(){
		state=TerrainReaderState.Empty;
		currentTerrainId=-1;
	}
	public bool IsEmpty(){
		return state==TerrainReaderState.Empty;
	}
	public bool IsReaded(){
		return state==TerrainReaderState.OK;
	}
	public TerrainReaderState GetCurrentState(){
		return state;
	}
	public int GetTerrainId(){
		return currentTerrainId;
	}
	
	/// <summary>
	/// Copies up to blockSize rows starting at whereImY, and the last block is shorter. For
	/// example, with blockSize 16 and height 40, the steps cover rows 0-15, 16-31 and 32-39. The
	/// pixel array is indexed from the block's first row. Pixels that are exactly cyan start as
	/// NoPhysicsEffectNoBorder.
	/// </summary>
	public void ReadNextTextureBlock(){
		int x;
		int y;
		Color terrainColor;
		
		Color[] colors=currentTerrainTexture.GetPixels(0,whereImY,currentWidth,Mathf.Min(blockSize,currentHeight-whereImY));
		for(y=whereImY;y<currentHeight && y<whereImY+blockSize;y++){

			int currentY=y-whereImY;
			for(x=0;x<currentWidth;x++){
				terrainColor=colors[x+currentY*currentWidth];
				if(terrainColor==Color.cyan){
					terrainChared[x+y*currentWidth]=BasicColorToChar(terrainColor,TerrainBorder.NoPhysicsEffectNoBorder);
				}
				else{
					terrainChared[x+y*currentWidth]=BasicColorToChar(terrainColor,TerrainBorder.NoBorder);
				}
			}
		}
		// After the loop, y is one past the last row read, so it becomes the start row of the next
		// block.
		whereImY=y;
		hasFinishedReadingTexture=whereImY>=currentHeight;
		
	}
	/// <summary>
	/// Clamps x into the current terrain, so neighbor lookups at the edges read the nearest edge
	/// cell.
	/// </summary>
	public int CorrectX(int x){
		if(x<0){x=0;}
		if(x>currentWidth-1){x=currentWidth-1;}
		return x;
	}
	public int CorrectY(int y){
		if(y<0){y=0;}
		if(y>currentHeight-1){y=currentHeight-1;}
		return y;
	}
	/// <summary>
	/// True when the clamped cell is open space (White with NoBorder) or
	/// NonTraspasableNonPaintable. Near the edges, the clamped lookup can land on the cell itself.
	/// </summary>
	bool IsNearBorder(int x,int y){
		TerrainColor terrainColor;
		TerrainBorder terrainBorder;
		terrainColor=GetTerrainColorAndBorder(CorrectX(x),CorrectY(y),out terrainBorder);
		if((terrainColor==TerrainColor.White && terrainBorder==TerrainBorder.NoBorder) 
			|| terrainColor==TerrainColor.NonTraspasableNonPaintable
			){
			return true;
		}
		return false;
	}

	/// <summary>
	/// For each cell other than plain White with NoBorder, sets one bit per neighbor that
	/// IsNearBorder reports. Any set bit upgrades NoBorder to Border and NoPhysicsEffectNoBorder to
	/// NoPhysicsEffectBorder. This pass never changes a color or creates a White NoBorder cell, so
	/// the neighbor tests give the same answers whatever the block order.
	/// </summary>
	public void CalculateNextBorderBlock(){
		TerrainColor terrainColor;
		TerrainBorder border;
		int y=whereImY;

		for(;y<currentHeight && y<whereImY+blockSize;y++){
			int x;
			for(x=0;x<currentWidth;x++){
				
				terrainColor=GetTerrainColorAndBorder(x,y,out border);
				if(terrainColor!=TerrainColor.White || border!=TerrainBorder.NoBorder){
					int neighbors=0;
					if(IsNearBorder(x-1,y+1)){neighbors|=1;}
					if(IsNearBorder(x,y+1)){neighbors|=2;}
					if(IsNearBorder(x+1,y+1)){neighbors|=4;}
					
					if(IsNearBorder(x-1,y)){neighbors|=8;}
					if(IsNearBorder(x-1,y-1)){neighbors|=16;}
					if(IsNearBorder(x,y-1)){neighbors|=32;}
					if(IsNearBorder(x+1,y-1)){neighbors|=64;}
					if(IsNearBorder(x+1,y)){neighbors|=128;}
					// Only whether the bit mask is nonzero matters here.
					if(neighbors>0){
						if(border==TerrainBorder.NoBorder){
							terrainChared[x+y*currentWidth]=TerrainColorToChar(terrainColor,TerrainBorder.Border);
						}
						else if(border==TerrainBorder.NoPhysicsEffectNoBorder){
							terrainChared[x+y*currentWidth]=TerrainColorToChar(terrainColor,TerrainBorder.NoPhysicsEffectBorder);
						}
					}
				}

			}
		}
		whereImY=y;
		hasFinishedCalculatingBorders=whereImY>=currentHeight;
	}
	/// <summary>
	/// Maps each base border to its terrain-end counterpart. Borders that already mark a terrain
	/// end come back unchanged.
	/// </summary>
	TerrainBorder TurnIntoTerrainBorder(TerrainBorder border){
		switch(border){
		case TerrainBorder.Border:border=TerrainBorder.TerrainEndBorder;
			break;
		case TerrainBorder.NoBorder:border=TerrainBorder.TerrainEnd;
			break;
		case TerrainBorder.NoPhysicsEffectBorder:border=TerrainBorder.NoPhysicsEffectTerrainEndBorder;
			break;
		case TerrainBorder.NoPhysicsEffectNoBorder:border=TerrainBorder.NoPhysicsEffectTerrainEnd;
			break;
		}
		return border;
	}

	/// <summary>
	/// Finishes in a single step and leaves the grid unchanged.
	/// </summary>
	public void CalculateNextTerrainEndsBlock(){
		hasFinishedCalculatingTerrainEnds=true;
	}

	/// <summary>
	/// Picks the nearest of black, magenta, white and cyan by RGB Euclidean distance, ignoring
	/// alpha. The starting min of 4 is above the largest possible distance (about 1.73), so black
	/// is always taken first, and ties keep the earlier candidate. Example: (0.9,0.1,0.9) is about
	/// 0.17 from magenta and 0.91 from white, so it becomes NonTraspasableNonPaintable. A pixel
	/// nearest cyan becomes White with NoPhysicsEffectNoBorder, overriding the border passed in.
	/// </summary>
	protected char BasicColorToChar(Color currentColor,TerrainBorder border){
		TerrainColor terrainColor=TerrainColor.White;
		float min=4f;
		
		float blackDistance=Vector3.Distance(new Vector3(currentColor.r,currentColor.g,currentColor.b)
			,new Vector3(Color.black.r,Color.black.g,Color.black.b)
		);
		if(blackDistance<min){
			min=blackDistance;
			terrainColor=TerrainColor.Black;
		}
		
		float nonPaintableBlockDistance=Vector3.Distance(new Vector3(currentColor.r,currentColor.g,currentColor.b)
			,new Vector3(Color.magenta.r,Color.magenta.g,Color.magenta.b)
		);
		if(nonPaintableBlockDistance<min){
			min=nonPaintableBlockDistance;
			terrainColor=TerrainColor.NonTraspasableNonPaintable;
		}
		
		
		float whiteDistance=Vector3.Distance(new Vector3(currentColor.r,currentColor.g,currentColor.b)
			,new Vector3(Color.white.r,Color.white.g,Color.white.b)
		);
		if(whiteDistance<min){
			min=whiteDistance;
			terrainColor=TerrainColor.White;
		}
		float cyanDistance=Vector3.Distance(new Vector3(currentColor.r,currentColor.g,currentColor.b)
			,new Vector3(Color.cyan.r,Color.cyan.g,Color.cyan.b)
		);
		if(cyanDistance<min){
			min=cyanDistance;
			terrainColor=TerrainColor.White;
			border=TerrainBorder.NoPhysicsEffectNoBorder;
		}
		return TerrainColorToChar(terrainColor,border);
	}
	
}
