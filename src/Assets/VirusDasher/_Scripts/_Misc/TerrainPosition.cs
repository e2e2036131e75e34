//Pixel de un terreno junto al lector de ese terreno. Ver VD_Terrain.CalculateProperTerrainPositions para pasar de un terreno a su vecino.
public class TerrainPosition{
	public int x;
	public int y;
	public TerrainTextureReader reader;
	
	public TerrainPosition(int x, int y, TerrainTextureReader terrainReader){
		this.x=x;
		this.y=y;
		reader=terrainReader;
	}
}
