using System.Collections.Generic;

using UnityEngine;

//Busca por pasos un camino de pintura amarilla sobre los terrenos, desde la zona del generador hasta la del receptor.
//Cada paso avanza un anillo de la búsqueda en anchura; las posiciones van de pathfindingReduction en pathfindingReduction pixeles.
public class PathfindingTerrain {
	//el camino encontrado, del receptor al generador
	public List<TerrainPosition> closedFinishList = new List<TerrainPosition>();
	
	private VD_EnergyGenerator generator;
	private VD_PhysicsManager physicsManager;
	
	//posiciones visitadas y, para cada una, el índice de la posición desde la que se llegó
	private List<TerrainPosition> closedList = new List<TerrainPosition>();
	private List<int> parents = new List<int>();
	private HashSet<long> visited = new HashSet<long>();
	//posiciones que se expanden en el siguiente paso
	private List<int> openList = new List<int>();
	
	private int recieverTerrainId;
	private int recieverX;
	private int recieverY;
	private int recieverHalfWidth;
	private int recieverHalfHeight;
	
	public void Initialize(VD_EnergyGenerator generator, VD_PhysicsManager physicsManager)
	{
		this.generator = generator;
		this.physicsManager = physicsManager;
	}
	
	public void Reset()
	{
		closedList.Clear();
		parents.Clear();
		visited.Clear();
		openList.Clear();
		closedFinishList.Clear();
	}
	
	//Las zonas del generador y del receptor miden lo mismo que sus quads en el mundo
	public void RestartPathfinding(int generatorX, int generatorY, int recieverX, int recieverY, ref TerrainTextureReader generatorReader, ref TerrainTextureReader recieverReader, int widthQuadGenerator, int heightQuadGenerator, int widthQuadReciever, int heightQuadReciever)
	{
		Reset();
		
		VD_Terrain recieverTerrain = physicsManager.GetLevelTerrain(recieverReader.GetTerrainId());
		recieverTerrainId = recieverReader.GetTerrainId();
		this.recieverX = recieverX;
		this.recieverY = recieverY;
		recieverHalfWidth = (int)(widthQuadReciever*0.5f*recieverTerrain.worldToTerrainPixelFactor.x);
		recieverHalfHeight = (int)(heightQuadReciever*0.5f*recieverTerrain.worldToTerrainPixelFactor.y);
		
		VD_Terrain generatorTerrain = physicsManager.GetLevelTerrain(generatorReader.GetTerrainId());
		int generatorHalfWidth = (int)(widthQuadGenerator*0.5f*generatorTerrain.worldToTerrainPixelFactor.x);
		int generatorHalfHeight = (int)(heightQuadGenerator*0.5f*generatorTerrain.worldToTerrainPixelFactor.y);
		
		//se empieza por toda la pintura amarilla que toca al generador
		for(int x = generatorX-generatorHalfWidth; x<=generatorX+generatorHalfWidth; x++)
		{
			for(int y = generatorY-generatorHalfHeight; y<=generatorY+generatorHalfHeight; y++)
			{
				AddPosition(new TerrainPosition(generatorReader.CorrectX(x), generatorReader.CorrectY(y), generatorReader), -1);
			}
		}
	}
	
	//Devuelve si la búsqueda sigue; al acabar se lo dice al generador
	public bool DoNextPathFindingStep()
	{
		physicsManager.IncreaseYellowIterationsThisFrame();
		
		int step = physicsManager.pathfindingReduction;
		List<int> currentOpenList = openList;
		openList = new List<int>();
		
		for(int i = 0; i<currentOpenList.Count; i++)
		{
			TerrainPosition position = closedList[currentOpenList[i]];
			
			if(IsInsideReciever(position))
			{
				for(int index = currentOpenList[i]; index != -1; index = parents[index])
				{
					closedFinishList.Add(closedList[index]);
				}
				generator.SetPathFindingEnded(true);
				return false;
			}
			
			VD_Terrain terrain = physicsManager.GetLevelTerrain(position.reader.GetTerrainId());
			for(int dx = -step; dx<=step; dx+=step)
			{
				for(int dy = -step; dy<=step; dy+=step)
				{
					if(dx != 0 || dy != 0)
					{
						AddPosition(terrain.CalculateProperTerrainPositions(new TerrainPosition(position.x+dx, position.y+dy, position.reader)), currentOpenList[i]);
					}
				}
			}
		}
		
		if(openList.Count == 0)
		{
			generator.SetPathFindingEnded(false);
			return false;
		}
		return true;
	}
	
	//Añade la posición a la búsqueda si es amarilla y no se ha visitado
	private void AddPosition(TerrainPosition position, int parent)
	{
		long key = ((long)position.reader.GetTerrainId()<<32) | ((long)position.y<<16) | (long)position.x;
		
		if(!visited.Contains(key) && position.reader.GetTerrainColor(position.x, position.y) == TerrainColor.Yellow)
		{
			visited.Add(key);
			openList.Add(closedList.Count);
			closedList.Add(position);
			parents.Add(parent);
		}
	}
	
	private bool IsInsideReciever(TerrainPosition position)
	{
		return position.reader.GetTerrainId() == recieverTerrainId && Mathf.Abs(position.x-recieverX) <= recieverHalfWidth && Mathf.Abs(position.y-recieverY) <= recieverHalfHeight;
	}
}
