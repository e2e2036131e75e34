using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Particulas de ayuda de los tutoriales de pintura.
/// Un creador recorre los nodos hijos directos (VD_Node) de la zona que hay que pintar soltando particulas de pintura del color pedido,
/// y la zona cuenta como pintada cuando hay pintura de ese color junto a todos los nodos.
/// </summary>
public class VD_TutorialParticles : VD_Logic
{
	public TerrainColor colorToCheck;
	public float creatorSpeed = 150.0f;
	public float timeBetweenParticles = 0.05f;

	//Comprobacion de la pintura junto a cada nodo
	public float checkSize = 10.0f;
	public int numberOfPaintingsOfThisColor = 10;
	public int spacing = 3;

	private VD_PhysicsManager physicsManager;
	private VD_BrushManager brushManager;

	private Vector3[] nodes;
	private VD_Terrain[] nodeTerrains;
	private Vector2[] nodePixels;

	private bool isShown;
	private int currentNode;
	private Vector3 currentCreator;
	private float timeSinceLastParticle;

	public override void Initialize()
	{
		base.Initialize();

		physicsManager = FindObjectOfType(typeof(VD_PhysicsManager)) as VD_PhysicsManager;
		brushManager = FindObjectOfType(typeof(VD_BrushManager)) as VD_BrushManager;

		List<Vector3> nodeList = new List<Vector3>();
		foreach(Transform child in transform)
		{
			if(child.GetComponent<VD_Node>() != null)
			{
				nodeList.Add(child.position);
			}
		}
		nodes = nodeList.ToArray();
		nodeTerrains = new VD_Terrain[nodes.Length];
		nodePixels = new Vector2[nodes.Length];
		currentCreator = nodes[0];
	}

	public void LateReset()
	{
		for(int i = 0; i < nodes.Length; i++)
		{
			nodeTerrains[i] = physicsManager.CalculateCurrentTerrain(nodes[i], null, ref nodePixels[i]);
		}
	}

	public void Show()
	{
		if(!isShown)
		{
			isShown = true;
			currentNode = 0;
			currentCreator = nodes[0];
			timeSinceLastParticle = 0.0f;
		}
	}

	public void Hide()
	{
		isShown = false;
	}

	public bool IsPaintedOfRightColor()
	{
		for(int i = 0; i < nodes.Length; i++)
		{
			VD_Quad checkQuad = new VD_Quad(nodes[i], checkSize, checkSize);
			if(nodeTerrains[i] == null || !nodeTerrains[i].IsReaded() ||
				!nodeTerrains[i].CountNumberOfPaintings(numberOfPaintingsOfThisColor, colorToCheck, nodePixels[i], ref checkQuad, spacing))
			{
				return false;
			}
		}
		return true;
	}

	public Vector3 GetCenterNodesPosition()
	{
		Vector3 center = Vector3.zero;
		for(int i = 0; i < nodes.Length; i++)
		{
			center += nodes[i];
		}
		return center / nodes.Length;
	}

	public Vector3 GetNode(int index)
	{
		return nodes[index];
	}

	public int GetNumberOfNodes()
	{
		return nodes.Length;
	}

	public Vector3 GetCurrentCreator()
	{
		return currentCreator;
	}

	protected override LogicState UpdateState()
	{
		if(isShown)
		{
			UpdateCreator();

			timeSinceLastParticle += Time.deltaTime;
			if(timeSinceLastParticle >= timeBetweenParticles)
			{
				timeSinceLastParticle = 0.0f;
				float size = brushManager.brushParticleSize - Random.value * brushManager.brushParticlesSizeRandomization;
				Quaternion rot = Quaternion.Euler(new Vector3(0, 0, Random.value * 360));
				gameWorldManager.InitParticle(ParticleType.Paint, TextAnchor.MiddleCenter,
				                              new Vector3(currentCreator.x, currentCreator.y, brushManager.brushParticleEffectZ),
				                              rot, size, brushManager.GetParticleAnimation(colorToCheck));
			}
		}
		return currentState;
	}

	// El creador va de nodo en nodo y al llegar al ultimo vuelve a empezar por el primero
	private void UpdateCreator()
	{
		if(currentNode >= nodes.Length - 1)
		{
			currentNode = 0;
			currentCreator = nodes[0];
			return;
		}

		Vector3 target = nodes[currentNode + 1];
		float step = creatorSpeed * Time.deltaTime;
		if(Vector3.Distance(currentCreator, target) <= step)
		{
			currentCreator = target;
			currentNode++;
		}
		else
		{
			currentCreator += (target - currentCreator).normalized * step;
		}
	}
}
