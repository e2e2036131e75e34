using System.Collections.Generic;
using UnityEngine;

//Información física del terreno que lee TerrainTextureReader: sus filas y columnas en tramos (TerrainBit) y los ángulos de sus superficies.
public class TerrainInfo{
	public TerrainTextureReader textureReader;
	public TerrainInfoLine[] rows;
	public TerrainInfoLine[] columns;
	public int chargeBlockSize=1;
	//columnas con los ángulos ya calculados
	public float numAngleColumnCharged;
	//filas y columnas ya cargadas, primero las filas y después las columnas
	private int numLinesCharged;

	public void Initialize(int maxWidth,int maxHeight){
		columns=new TerrainInfoLine[maxWidth];
		for(int x=0;x<columns.Length;x++){
			columns[x]=new TerrainInfoLine();
		}
		rows=new TerrainInfoLine[maxHeight];
		for(int y=0;y<rows.Length;y++){
			rows[y]=new TerrainInfoLine();
		}
	}
	public void FlushRead(){
		numLinesCharged=0;
		numAngleColumnCharged=0;
	}
	public void BackgroundLoad(){
		int height=textureReader.currentHeight;
		for(int i=0;i<chargeBlockSize && !IsLoaded();i++){
			if(numLinesCharged<height){
				LoadRow(numLinesCharged);
			}
			else{
				LoadColumn(numLinesCharged-height);
			}
			numLinesCharged++;
		}
	}
	public bool IsLoaded(){
		return numLinesCharged>=textureReader.currentHeight+textureReader.currentWidth;
	}
	public string GetReadingPercentage(){
		return ((int)(((float)numLinesCharged/(float)(textureReader.currentHeight+textureReader.currentWidth))*100)).ToString()+" %";
	}
	public void CalculateAngles(Vector2 worldToTerrainPixelFactor){
		for(int i=0;i<chargeBlockSize && !HasCalculatedAngles();i++){
			int x=(int)numAngleColumnCharged;
			TerrainBit[] bits=columns[x].l;
			int first=0;
			for(int j=0;j<bits.Length;j++){
				if(bits[j].color!='w'){
					if(j==0 || bits[j-1].color=='w'){
						first=j;
					}
					//último tramo de un terreno: todos sus tramos se quedan con los ángulos de sus superficies
					if(j==bits.Length-1 || bits[j+1].color=='w'){
						int angleTop=CalculateAngle(x,bits[j].end,1,worldToTerrainPixelFactor);
						int angleBottom=CalculateAngle(x,bits[first].origin,-1,worldToTerrainPixelFactor);
						for(int k=first;k<=j;k++){
							bits[k].angleTop=angleTop;
							bits[k].angleBottom=angleBottom;
						}
					}
				}
			}
			numAngleColumnCharged++;
		}
	}
	public bool HasCalculatedAngles(){
		return numAngleColumnCharged>=textureReader.currentWidth;
	}
	//Vuelve a leer las filas y columnas ya cargadas que cruzan una zona repintada
	public void RefreshLines(int minX,int maxX,int minY,int maxY){
		for(int y=minY;y<=maxY && y<numLinesCharged;y++){
			LoadRow(y);
		}
		for(int x=minX;x<=maxX && textureReader.currentHeight+x<numLinesCharged;x++){
			LoadColumn(x);
		}
	}
	void LoadRow(int y){
		List<TerrainBit> bits=new List<TerrainBit>();
		for(int x=0;x<textureReader.currentWidth;x++){
			AddPixel(bits,x,GetBitColor(x,y));
		}
		rows[y].l=bits.ToArray();
	}
	void LoadColumn(int x){
		TerrainBit[] lastBits=columns[x].l;
		List<TerrainBit> bits=new List<TerrainBit>();
		for(int y=0;y<textureReader.currentHeight;y++){
			AddPixel(bits,y,GetBitColor(x,y));
		}
		columns[x].l=bits.ToArray();
		//al repintar la forma del terreno no cambia: se guardan los ángulos ya calculados
		if(x<numAngleColumnCharged){
			int j=0;
			for(int k=0;k<bits.Count;k++){
				while(lastBits[j].end<bits[k].origin){j++;}
				bits[k].angleTop=lastBits[j].angleTop;
				bits[k].angleBottom=lastBits[j].angleBottom;
			}
		}
	}
	void AddPixel(List<TerrainBit> bits,int position,char color){
		if(bits.Count>0 && bits[bits.Count-1].color==color){
			bits[bits.Count-1].end=position;
		}
		else{
			TerrainBit bit=new TerrainBit();
			bit.origin=position;
			bit.end=position;
			bit.color=color;
			bits.Add(bit);
		}
	}
	//'w' si el pixel se puede atravesar (blanco, o pintura sin efecto físico), si no su TerrainColor
	char GetBitColor(int x,int y){
		TerrainBorder border;
		TerrainColor color=textureReader.GetTerrainColorAndBorder(x,y,out border);
		if(color==TerrainColor.White
			|| border==TerrainBorder.NoPhysicsEffectBorder
			|| border==TerrainBorder.NoPhysicsEffectNoBorder
			|| border==TerrainBorder.NoPhysicsEffectTerrainEnd
			|| border==TerrainBorder.NoPhysicsEffectTerrainEndBorder
			){
			return 'w';
		}
		return (char)color;
	}
	//Ángulo en grados de la superficie de arriba (direction 1) o de abajo (direction -1) que pasa por (x,y),
	//según la altura de esa superficie en las columnas a widthUsedToCalculateAngle/2 pixeles a cada lado. Positivo si sube hacia la derecha.
	int CalculateAngle(int x,int y,int direction,Vector2 worldToTerrainPixelFactor){
		int halfWidth=textureReader.physicsManager.widthUsedToCalculateAngle/2;
		int xLeft=textureReader.CorrectX(x-halfWidth);
		int xRight=textureReader.CorrectX(x+halfWidth);
		if(xLeft==xRight){
			return 0;
		}
		float dy=(GetSurfaceHeight(xRight,y,direction)-GetSurfaceHeight(xLeft,y,direction))/worldToTerrainPixelFactor.y;
		float dx=(xRight-xLeft)/worldToTerrainPixelFactor.x;
		return (int)(Mathf.Atan2(dy,dx)*Mathf.Rad2Deg);
	}
	//Altura de la superficie en la columna x cerca de y, buscando como mucho maxAngleHeight pixeles
	int GetSurfaceHeight(int x,int y,int direction){
		int maxAngleHeight=textureReader.physicsManager.maxAngleHeight;
		int h=y;
		if(GetBitColor(x,h)!='w'){
			while(Mathf.Abs(h-y)<maxAngleHeight && textureReader.CorrectY(h+direction)==h+direction && GetBitColor(x,h+direction)!='w'){
				h+=direction;
			}
		}
		else{
			while(Mathf.Abs(h-y)<maxAngleHeight && textureReader.CorrectY(h-direction)==h-direction && GetBitColor(x,h)=='w'){
				h-=direction;
			}
		}
		return h;
	}
}
