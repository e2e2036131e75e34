/*
 * Builds and animates a dynamic mesh of textured paint quads on this object's MeshFilter, keeping
 * vertex, UV and triangle lists in memory and pushing them to the shared mesh. AddQuad appends
 * four vertices and two triangles per quad and registers the quad either for a grow-then-shrink
 * animation or for an animation that slides its vertices toward an erase point. UpdatePaintings is
 * the per-frame driver: it shrinks recent quads, advances removal slides and then flushes pending
 * changes through UpdateMesh. Erasing marks a quad's vertices with the brush manager's removed z
 * instead of deleting them, and the query, erase and Repaint methods skip quads so marked; the
 * erase methods clear all geometry once no live quad remains. Initialize must run first, since it
 * creates the lists and finds the managers.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class VD_Paint: MonoBehaviour {
	/// <summary>
	/// Mesh filter whose sharedMesh receives every array built here; assigned in Initialize before
	/// the first ClearGeometry, which needs it.
	/// </summary>
	protected MeshFilter m;
	/// <summary>
	/// Four vertices per quad, in the order bottom-left, bottom-right, top-right, top-left; erased
	/// quads stay in the list with their z set to brushManager.removedBrushZ.
	/// </summary>
	protected List<Vector3> verticesList;
	protected List<Vector2> uvList;
	/// <summary>
	/// Six indices per quad, laid out as quad vertices 1,3,2 then 3,1,0, so offsets 0, 1, 2 and 5
	/// of each six-entry block address the four distinct corners, and offsets 2 and 5 are opposite
	/// corners whose midpoint is the quad center.
	/// </summary>
	protected List<int> trianglesList;
	/// <summary>
	/// Vertex indices sliding toward an erase point, index-aligned with removingVerticesErasePoint,
	/// so both lists must always be added to and removed from together.
	/// </summary>
	protected List<int> removingVertices;
	protected List<Transform> removingVerticesErasePoint;
	/// <summary>
	/// Vertex indices in groups of four, one group per quad; recentVerticesExtraSize holds one
	/// entry per group at index group/4 with the x and y growth still to shrink away.
	/// </summary>
	protected List<int> recentVertices;
	protected List<Vector2> recentVerticesExtraSize;
	/// <summary>
	/// Flat list of pairs: entries 2k and 2k+1 are the first and last triangle-list indices of a
	/// run of quads that are erased together.
	/// </summary>
	protected List<int> paintPacks;
	/// <summary>
	/// Quads added since the last ClearGeometry; erasing does not decrease it.
	/// </summary>
	protected int paintCount;
	/// <summary>
	/// Raised once per vertex that finishes its slide and once per quad erased by
	/// RemoveQuadInsidePack; UpdateRemovePaintings clears the geometry when it reaches the vertex
	/// count.
	/// </summary>
	protected int removedVerticesCount;
	protected VD_BrushManager brushManager;
	protected VD_GameWorldManager gameWorldManager;
	public TerrainColor color;
	/// <summary>
	/// Set false by AddQuad; within this class only ClearGeometry sets it true.
	/// </summary>
	protected bool isEmpty;
	protected int id;
	protected VD_Quad lastPaintedQuad;
	/// <summary>
	/// Dirty flags raised by AddQuad and reset by UpdateMesh and ClearGeometry; the erase methods
	/// upload vertices directly and leave them alone.
	/// </summary>
	protected bool hasChangedVertices;
	protected bool hasChangedUVs;
	protected bool hasChangedTriangles;
	protected bool erasedAPainting;
	/// <summary>
	/// How close a sliding vertex must get to its erase point, along each moving axis, before the
	/// slide ends.
	/// </summary>
	private float removingDistance;


	/// <summary>
	/// Calling it again discards all current geometry, since it ends in ClearGeometry.
	/// </summary>
	public virtual void Initialize (TerrainColor paintColor, int paintId, float removingDistanceRadium) {
		verticesList = new List<Vector3>();
		uvList = new List<Vector2>();
		trianglesList = new List<int>();
		paintPacks = new List<int>();
		color = paintColor;
		removingDistance = removingDistanceRadium;

		removingVertices = new List<int>();
		removingVerticesErasePoint = new List<Transform>();
			
		recentVertices = new List<int>();
		recentVerticesExtraSize = new List<Vector2>();

		// Both managers are looked up by type in the scene; brushManager supplies the removed z,
		// speeds, sizes and brushes used throughout, gameWorldManager only spawns particles.
		brushManager = FindObjectOfType (typeof(VD_BrushManager)) as VD_BrushManager;
		gameWorldManager = FindObjectOfType (typeof(VD_GameWorldManager)) as VD_GameWorldManager;
		
		m = GetComponent<MeshFilter>();
		id = paintId;
		ClearGeometry();
		erasedAPainting = false;
	}

	public int GetId() {
		return id;
	}

	public void SetVisible(bool visible) {
		renderer.enabled = visible;
	}

	public int GetPaintCount()  {
		return paintCount;
	}
	
	/// <summary>
	/// Stops at the first vertex within radius, measured in 3D so z counts; erased vertices are
	/// still tested, and an empty list gives false.
	/// </summary>
	public bool IsPainted(Vector3 position, float radius) {
		bool ret = false;
		float distance;
		for (int i = 0; i < verticesList.Count && !ret; i++) {
			distance = Vector3.Distance (verticesList[i], position);
			ret = distance <=  radius;
		}
		return ret;
	}

	/// <summary>
	/// Tests against the shared mesh bounds, which UpdateMesh recalculates; quads added since the
	/// last UpdateMesh are not included, because AddQuad does not touch the mesh.
	/// </summary>
	public bool QuadOverlapsBounds (VD_Quad quadToTest, float marginX, float marginY) {
		return quadToTest.Overlaps (m.sharedMesh.bounds, marginX, 0);
	}

	public bool QuadOverlapsBounds (VD_Quad quadToTest) {
		return quadToTest.Overlaps (m.sharedMesh.bounds, 0, 0);
	}

	public bool IsEmpty() {
		return isEmpty;
	}

	/// <summary>
	/// Checks whether a vertex that is being removed has moved past
	/// the end point, which lies beyond the erase point in the direction of movement.
	/// </summary>
	/// <returns><c>true</c>, if the vertex moved entirely away <c>false</c> otherwise.</returns>
	/// <param name="erasePoint">Erase point position.</param>
	/// <param name="vertex">Vertex.</param>
	/// <param name="direction">Direction of movement.</param>
	private bool HasReachedEnd(Vector3 erasePoint, Vector3 vertex, Vector3 direction) {
		Vector3 endPoint = erasePoint - direction*removingDistance; // The target, which is in the opposite direction from where we are going.
		bool isX, isY, isZ;
		// Example: erasePoint (10,0), vertex (0,0), removingDistance 2 gives direction (1,0,0) and
		// endPoint (8,0,0); x is reached once the vertex passes 8, and y and z pass at once
		// because their direction is 0, so the slide stops removingDistance short of the erase
		// point.
		isX = (direction.x < 0 && vertex.x < endPoint.x) || (direction.x > 0 && vertex.x > endPoint.x) || direction.x == 0;
		isY = (direction.y < 0 && vertex.y < endPoint.y) || (direction.y > 0 && vertex.y > endPoint.y) || direction.y == 0;
		isZ = (direction.z < 0 && vertex.z < endPoint.z) || (direction.z > 0 && vertex.z > endPoint.z) || direction.z == 0;
		return isX && isY && isZ;
	}

	/// <summary>
	/// Updates the painting removal animation.
	/// </summary>
	public void UpdateRemovePaintings (float removePaintingsSpeed) {
		// Each vertex moves in the XY plane toward the current position of its erase point
		// Transform, so the target follows that Transform; speed is in world units per second via
		// Time.deltaTime.
		if (removingVertices.Count > 0) {
			int vertexIndex;		
			for (int i = 0; i < removingVertices.Count; i++) {
				vertexIndex = removingVertices[i];
				// Vertices already parked at the removed z are skipped.
				if (verticesList[vertexIndex].z != brushManager.removedBrushZ) {
		           Vector3 direction = removingVerticesErasePoint[i].position - verticesList[vertexIndex];
					direction.z = 0;
					direction.Normalize();
					direction.z = 0;
					verticesList[vertexIndex] = verticesList[vertexIndex] + direction*removePaintingsSpeed*Time.deltaTime;
					if (HasReachedEnd (removingVerticesErasePoint[i].position, verticesList[vertexIndex], direction)) {
						// On arrival the vertex is parked at the removed z and dropped from both
						// parallel lists; i-- makes the loop revisit the slot that now holds the
						// next entry.
						verticesList[vertexIndex] = new Vector3 (verticesList[vertexIndex].x, verticesList[vertexIndex].y, brushManager.removedBrushZ);
						removingVertices.RemoveAt (i);
						removingVerticesErasePoint.RemoveAt (i);
						i--;
						removedVerticesCount++;
					}
				}
			}
			// Once the counter reaches the vertex count the mesh is cleared instead of
			// re-uploaded.
			if (removedVerticesCount < verticesList.Count) {
				m.sharedMesh.vertices = verticesList.ToArray();
			} 
			else {
				ClearGeometry();
			}
		}
	}

	/// <summary>
	/// Decreases the x size of the quad to make the animation (recent painted to normal painted) 
	/// </summary>
	/// <param name="i">The Index.</param>
	/// <param name="sizeIndex">Size index.</param>
	/// <param name="incr">Incr.</param>
	private void DecreaseSizeX(int i, int sizeIndex, float incr) {
		// Moves the left corners right and the right corners left by incr, narrowing the quad by
		// 2*incr about its center; relies on recentVertices[i..i+3] being the corners in AddQuad
		// order.
		verticesList[recentVertices[i]] = new Vector3 (verticesList[recentVertices[i]].x + incr, 
													verticesList[recentVertices[i]].y,
													verticesList [recentVertices [i]].z);
		verticesList[recentVertices[i + 1]] = new Vector3 (verticesList[recentVertices[i + 1]].x - incr,
														   verticesList[recentVertices[i + 1]].y,
														  verticesList[recentVertices[i + 1]].z);
		verticesList[recentVertices[i + 2]] = new Vector3 (verticesList[recentVertices[i + 2]].x - incr,
														   verticesList[recentVertices[i + 2]].y,
														   verticesList[recentVertices[i + 2]].z);
		verticesList[recentVertices[i + 3]] = new Vector3 (verticesList[recentVertices[i + 3]].x + incr,
														   verticesList[recentVertices[i + 3]].y,
														   verticesList[recentVertices[i + 3]].z);
	}

	/// <summary>
	/// Decreases the size of the Y of the quad to make the animation (recent painted -> normal painted).
	/// </summary>
	/// <param name="i">The Index.</param>
	/// <param name="sizeIndex">Size index.</param>
	/// <param name="incr">Incr.</param>
	private void DecreaseSizeY(int i, int sizeIndex, float incr) {
		// Raises the bottom corners and lowers the top corners by incr, shortening the quad by
		// 2*incr about its center.
		verticesList[recentVertices[i]] = new Vector3 (verticesList[recentVertices[i]].x,
													   verticesList[recentVertices[i]].y + incr,
													   verticesList[recentVertices[i]].z);
		verticesList[recentVertices[i + 1]] = new Vector3 (verticesList[recentVertices[i + 1]].x,
														   verticesList[recentVertices[i + 1]].y + incr,
														   verticesList[recentVertices[i + 1]].z);
		verticesList[recentVertices[i + 2]] = new Vector3 (verticesList[recentVertices [i + 2]].x,
														   verticesList[recentVertices[i + 2]].y - incr,
														   verticesList[recentVertices[i + 2]].z);
		verticesList[recentVertices[i + 3]] = new Vector3 (verticesList[recentVertices[i + 3]].x,
														   verticesList[recentVertices[i + 3]].y - incr,
														   verticesList[recentVertices[i + 3]].z);
	}

	/// <summary>
	/// Subclasses may override; the value is the fraction of the remaining extra size removed per
	/// second.
	/// </summary>
	protected virtual float GetDecreaseSpeed() {
		return brushManager.recentAddedDecreaseSpeed;
	}

	/// <summary>
	/// Eases each recent quad back to its painted size: every frame takes speed*deltaTime of the
	/// remaining extra size per axis, so shrinking slows as it nears the end.
	/// </summary>
	public virtual void UpdateRecentVertex () {
		if (recentVertices.Count > 0) {
			for (int i = 0; i < recentVertices.Count; i += 4) {
				// Groups whose first vertex was erased are skipped and stay in the list.
				if (verticesList[recentVertices[i]].z != brushManager.removedBrushZ) {
					int sizeIndex = i/4;
					float decr_speed = GetDecreaseSpeed()*Time.deltaTime;
					float incr;
					if(recentVerticesExtraSize[sizeIndex].x > 0){
						// Example: remaining 0.2, speed 5, deltaTime 0.02 gives incr 0.02 and 0.18
						// left; once incr falls below minRecentPaintedIncr or would overshoot, the
						// whole remainder is taken so the quad ends exactly at its painted size.
						incr = decr_speed * recentVerticesExtraSize[sizeIndex].x;
						if (Mathf.Abs(incr) < brushManager.minRecentPaintedIncr || recentVerticesExtraSize[sizeIndex].x - incr < 0) {
							incr = recentVerticesExtraSize[sizeIndex].x;
						}
						
						recentVerticesExtraSize[sizeIndex] = new Vector2 (recentVerticesExtraSize[sizeIndex].x - incr,
						                                                  recentVerticesExtraSize[sizeIndex].y);

					
						DecreaseSizeX(i, sizeIndex, incr);
					}
					
					if (recentVerticesExtraSize[sizeIndex].y > 0) {
						incr = decr_speed * recentVerticesExtraSize[sizeIndex].y;
						if (Mathf.Abs(incr) < brushManager.minRecentPaintedIncr || recentVerticesExtraSize[sizeIndex].y - incr < 0) {
							incr = recentVerticesExtraSize[sizeIndex].y;
						}
						
						recentVerticesExtraSize[sizeIndex] = new Vector2 (recentVerticesExtraSize[sizeIndex].x,
						                                                  recentVerticesExtraSize[sizeIndex].y - incr);

						DecreaseSizeY(i, sizeIndex, incr);
					}
					// A quad added without the grow animation has zero extra size and arrives here
					// on its first update.
					if (recentVerticesExtraSize[sizeIndex].x <= 0 && recentVerticesExtraSize[sizeIndex].y <= 0) {
						OnRecentVertexFinished(recentVertices[i]);
						// isEmpty is set true only by ClearGeometry, which also empties
						// recentVertices, so removals are skipped if the hook cleared the
						// geometry; removing from the highest index down keeps i..i+3 valid, and i
						// -= 4 re-examines the group shifted into this slot.
						if (!isEmpty) {
							recentVerticesExtraSize.RemoveAt (sizeIndex);
							recentVertices.RemoveAt (i + 3);
							recentVertices.RemoveAt (i + 2);
							recentVertices.RemoveAt (i + 1);
							recentVertices.RemoveAt (i);
							i -= 4;
						}
					}
				}
			}

			// Uploaded every frame while any recent group exists, even when nothing moved.
			m.sharedMesh.vertices = verticesList.ToArray();
		}
	}
		
	protected virtual void OnRecentVertexFinished(int vertexWhichFinished) {}

	/// <summary>
	/// UpdateMesh runs last so triangles and UVs from AddQuad calls are flushed together with the
	/// animated vertices.
	/// </summary>
	public virtual void UpdatePaintings(float removePaintingsSpeed) {
		UpdateRecentVertex ();
		UpdateRemovePaintings(removePaintingsSpeed);
		UpdateMesh();
	}

	public VD_Quad GetLastPaintedQuad() {
		// Uses Count-4 (bottom-left) and Count-2 (top-right) of the last quad added; vertices come
		// in fours, so Count > 2 means at least one quad. Erased quads still count, and with no
		// quad the previously cached value is returned.
		if (verticesList.Count > 2) {
			Vector3 lastPaintedCenter = (verticesList [verticesList.Count - 2] + verticesList [verticesList.Count - 4]) * 0.5f;
			float lastPaintedWidth = Mathf.Abs(verticesList [verticesList.Count - 2].x - verticesList [verticesList.Count - 4].x);
			float lastPaintedHeight = Mathf.Abs(verticesList [verticesList.Count - 2].y - verticesList [verticesList.Count - 4].y);
			lastPaintedQuad = new VD_Quad (lastPaintedCenter, lastPaintedWidth, lastPaintedHeight);
		}
		return lastPaintedQuad;
	}

	public void ClearGeometry() {
		// Resets mesh, lists, counters and flags to the freshly initialized state; the lists must
		// already exist.
		m.sharedMesh.Clear ();
		m.sharedMesh.RecalculateBounds ();
		m.sharedMesh.Optimize ();
		verticesList.Clear();
		uvList.Clear();
		trianglesList.Clear();
		paintPacks.Clear();
		removingVertices.Clear();
		removingVerticesErasePoint.Clear();
		recentVertices.Clear();
		recentVerticesExtraSize.Clear();
		paintCount = 0;
		removedVerticesCount = 0;
		isEmpty = true;
		erasedAPainting = false;

		hasChangedVertices = false;
		hasChangedUVs = false;
		hasChangedTriangles = false;
	}

	/// <summary>
	/// Gets the first and last triangle list indices of the pack that contains the triangle at 'index'.
	/// </summary>
	/// <param name="index">The index of a triangle that forms a pack with the desired triangle.</param>
	private void GetVertexPack( int index, out int firstTriangleListIndexInPack, out int lastTriangleListIndexInPack) {
		// Example: with paintPacks [0,11], index 6 yields 0 and 11; an index in no pack yields
		// itself for both, so one quad is removed. If several packs contain the index, the last
		// one wins.
		firstTriangleListIndexInPack = index;
		lastTriangleListIndexInPack = index;
		for (int i = 0; i < paintPacks.Count; i += 2) {
			if (paintPacks [i] <= index && paintPacks [i + 1] >= index) {
				firstTriangleListIndexInPack = paintPacks [i];
				lastTriangleListIndexInPack = paintPacks [i + 1];
			}
		}
	}

	/// <summary>
	/// Removes the quad from the Paint.
	/// </summary>
	/// <param name="index">The index of a triangle that forms a pack 
	/// (triangles are in pairs forming a quad) with the desired triangle quad.</param>
	private int RemoveQuad( int index) {
		int firstTriangleListIndexInPack; 
		int lastTriangleListIndexInPack; 

		// Erases the pack's first quad, then each following six-entry block up to its last index;
		// pack [0,17] erases blocks 0, 6 and 12 and returns 3.
		GetVertexPack (index, out firstTriangleListIndexInPack, out lastTriangleListIndexInPack);
		int quadsCount = 1;
		RemoveQuadInsidePack (firstTriangleListIndexInPack);
		for (int i = firstTriangleListIndexInPack + 6; i <= lastTriangleListIndexInPack; i += 6) {
			RemoveQuadInsidePack (i);
			quadsCount++;
		}
		return quadsCount;
	}

	private void AddToRemovedQuadAnimation(int index, Transform erasePoint) {
		// Queues the four distinct corners of the quad whose block starts at index, all sliding
		// toward the same erasePoint.
		AddRemovingVertex (trianglesList [index + 5], erasePoint);
		AddRemovingVertex (trianglesList [index + 2], erasePoint);
		AddRemovingVertex (trianglesList [index + 1], erasePoint);
		AddRemovingVertex (trianglesList [index + 0], erasePoint);
	}

	public bool HasErasedAPainting() {
		return erasedAPainting;
	}
	
	private void RemoveQuadInsidePack (int index) {
		// Erases instantly by moving the four corners to the removed z; x and y are kept, so
		// callers can still compute the quad center afterwards.
		verticesList[trianglesList[index + 5]] = new Vector3 (verticesList[trianglesList[index + 5]].x,
		                                                      verticesList[trianglesList[index + 5]].y,
		                                                      brushManager.removedBrushZ);
		verticesList[trianglesList[index + 2]] = new Vector3 (verticesList[trianglesList[index + 2]].x,
		                                                      verticesList[trianglesList[index + 2]].y,
		                                                      brushManager.removedBrushZ);
		verticesList[trianglesList[index + 1]] = new Vector3 (verticesList[trianglesList[index + 1]].x,
		                                                      verticesList[trianglesList[index + 1]].y,
		                                                      brushManager.removedBrushZ);
		verticesList[trianglesList[index + 0]] = new Vector3 (verticesList[trianglesList[index + 0]].x,
		                                                      verticesList[trianglesList[index + 0]].y,
		                                                      brushManager.removedBrushZ);

		removedVerticesCount++;
		erasedAPainting = true;
	}

		public void AddRemovingVertex(int vertex, Transform erasePoint) {
			// Duplicates are ignored, so a vertex keeps the erase point it was first given.
			if (!removingVertices.Contains (vertex)) {
				removingVertices.Add (vertex);
				removingVerticesErasePoint.Add (erasePoint);
			}
		}

	private bool IsQuadInsideRadium (Vector3 circumferenceCenter, float radium, int i) {
		// Only the quad center, the midpoint of offsets 2 and 5 with z fixed at 0, must be within
		// radium, so a quad may stick out of the circle; circumferenceCenter's z is not zeroed and
		// adds to the distance.
		return Vector3.Distance (circumferenceCenter, 
		                         new Vector3 (verticesList [trianglesList [i + 2]].x * 0.5f + verticesList [trianglesList [i + 5]].x * 0.5f,
		                                      verticesList [trianglesList [i + 2]].y * 0.5f + verticesList [trianglesList [i + 5]].y * 0.5f,
		                                      0)) < radium;
	}

	private bool IsQuadInsideQuad (VD_Quad quad, int i) {
		// True only when all four corners are inside quad; a partly overlapping quad counts as
		// outside.
		if ((quad.IsPointInsideQuad (verticesList [trianglesList [i + 0]]))) {
			if (quad.IsPointInsideQuad (verticesList [trianglesList [i + 1]])) {
				if (quad.IsPointInsideQuad (verticesList [trianglesList [i + 2]])) {
					if (quad.IsPointInsideQuad (verticesList [trianglesList [i + 5]])) {
						return true;
					}
				}
			}
		}
		return false;
	}

	public bool HasPaintingInsideRadium(Vector3 center, float radium) {
		bool hasPainting = false;
		for (int i=0; i < trianglesList.Count && !hasPainting; i +=6) {
			// Skips erased quads and quads whose offset-0 corner is still sliding out.
			if (verticesList[trianglesList[i]].z != brushManager.removedBrushZ
			    && !removingVertices.Contains(trianglesList[i])) {
				hasPainting = IsQuadInsideRadium (center, radium, i);
			}
		}
		return hasPainting;                                                                                                                                        
	}

	public int RemoveGeometryOutsideQuad(VD_Quad quad, bool addBrushManagerRemovingPaints, float radiumToUseInsteadQuad,
	                                   VD_Logic logicToRemovePaints, bool createParticleWhenRemovingQuad) {
		// A non-negative radiumToUseInsteadQuad selects the circle test around quad.center, a
		// negative one the full-containment test; a straddling quad is outside and gets erased.
		// The return counts erased quads including pack mates.
		int removedQuadsCount = 0;
		int notRemovedQuadsCount = 0;
		for (int i = 0; i < trianglesList.Count; i +=6) {
			if (verticesList[trianglesList[i]].z != brushManager.removedBrushZ
			    && !removingVertices.Contains(trianglesList[i])) {
				bool isOutside;
				if (radiumToUseInsteadQuad >= 0) {
					isOutside = !IsQuadInsideRadium (quad.center, radiumToUseInsteadQuad, i);
				}
				else {
					isOutside = !IsQuadInsideQuad (quad, i);
				}

				if (isOutside) {
					// Read before RemoveQuad overwrites z, so the logic receives the quad's
					// original depth.
					float z = verticesList[trianglesList[i+1]].z;
					removedQuadsCount += RemoveQuad (i);
					
					if (addBrushManagerRemovingPaints) {
						// The brush manager gets the quad center at removingPaintingsZ with this
						// paint's color.
						brushManager.AddRemovingQuad(new Vector3 (0.5f*verticesList[trianglesList[i + 2]].x + 0.5f*verticesList[trianglesList[i + 5]].x,
						                                          0.5f*verticesList[trianglesList[i + 2]].y + 0.5f*verticesList[trianglesList[i + 5]].y,
						                                          brushManager.removingPaintingsZ),
						                             color);
					}
					
					if (logicToRemovePaints != null) {
						Vector3 position = new Vector3 (0.5f*verticesList[trianglesList[i + 2]].x + 0.5f*verticesList[trianglesList[i + 5]].x,
						                                0.5f*verticesList[trianglesList[i + 2]].y + 0.5f*verticesList[trianglesList[i + 5]].y,
						                                z);
						Vector3 particlePosition = new Vector3(position.x, position.y, position.z - 0.05f);
						logicToRemovePaints.AddRemovingQuad (position, color);
						if (createParticleWhenRemovingQuad) {
							// Every erased quad here may spawn a particle, with no cap per call;
							// size is brushParticleSize minus up to
							// brushParticlesSizeRandomization, with a random z rotation.
							float size = brushManager.brushParticleSize - Random.value*brushManager.brushParticlesSizeRandomization;
							Quaternion rotation = Quaternion.Euler (new Vector3 (0, 0, Random.value*360));
							gameWorldManager.InitParticle(ParticleType.Paint, TextAnchor.MiddleCenter, particlePosition, rotation, size, "Black");
						}
					}
				}
				else {
					notRemovedQuadsCount++;
				}			
			}
		}

		// No live quad left, including when there were none, clears everything; otherwise vertices
		// are uploaded only if something was erased, and bounds are not recalculated.
		if (notRemovedQuadsCount == 0) {
			ClearGeometry();
		}
		else if (removedQuadsCount > 0) {
			m.sharedMesh.vertices = verticesList.ToArray();
		}

		return removedQuadsCount;
	}
	
	public int RemoveGeometryInsideQuad(VD_Quad quad) {
		// Defaults: containment test (radius -1), no notifications, no particles.
		return RemoveGeometryInsideQuad (quad, false, -1, null, false, false, TerrainColor.Black);
	}

	public int RemoveGeometryInsideQuad(VD_Quad quad, bool addBrushManagerRemovingPaints) {
		return RemoveGeometryInsideQuad (quad, addBrushManagerRemovingPaints, -1, null, false, false, TerrainColor.Black);
	}

	public int RemoveGeometryInsideQuad (VD_Quad quad, bool addBrushManagerRemovingPaints, float radiumToUseInsteadQuad, 
	                                     VD_Logic logicToRemovePaints, bool createParticleWhenRemovingQuad,
	                                     bool removeOnlyOneColor, TerrainColor colorToRemove)
	{
		// Same pass as RemoveGeometryOutsideQuad with the test inverted, so only quads whose
		// center is in the circle or whose four corners are all inside quad are erased.
		int removedQuadsCount = 0;
		int notRemovedQuadsCount = 0;
		int particlesCreated = 0;
		for (int i = 0; i < trianglesList.Count; i +=6) {
			if (verticesList[trianglesList[i]].z != brushManager.removedBrushZ
			    && !removingVertices.Contains(trianglesList[i])) {
				bool isInside;
				if (radiumToUseInsteadQuad >= 0) {
					isInside = IsQuadInsideRadium (quad.center, radiumToUseInsteadQuad, i);
				}
				else {
					isInside = IsQuadInsideQuad (quad, i);
				}
			
				if (isInside) {
					removedQuadsCount += RemoveQuad (i);
					
					if (addBrushManagerRemovingPaints) {
						brushManager.AddRemovingQuad(new Vector3 (0.5f*verticesList[trianglesList[i + 2]].x + 0.5f*verticesList[trianglesList[i + 5]].x,
						                                          0.5f*verticesList[trianglesList[i + 2]].y + 0.5f*verticesList[trianglesList[i + 5]].y,
						                                          brushManager.removingPaintingsZ),
						                             color);
					}
					
					if (logicToRemovePaints != null) {
						// Unlike RemoveGeometryOutsideQuad, the logic receives the center at
						// removingPaintingsZ rather than the quad's own z.
						Vector3 position = new Vector3 (0.5f*verticesList[trianglesList[i + 2]].x + 0.5f*verticesList[trianglesList[i + 5]].x,
						                                0.5f*verticesList[trianglesList[i + 2]].y + 0.5f*verticesList[trianglesList[i + 5]].y,
						                                brushManager.removingPaintingsZ);
						Vector3 particlePosition = new Vector3(position.x, position.y, position.z - 0.05f);
						logicToRemovePaints.AddRemovingQuad (position, color);
						// particlesCreated caps particles at maxParticlesCreatedWhenRemovingQuad
						// per call.
						if (createParticleWhenRemovingQuad && particlesCreated < brushManager.maxParticlesCreatedWhenRemovingQuad) {
							float size = brushManager.brushParticleSize - Random.value * brushManager.brushParticlesSizeRandomization;
							Quaternion rotation = Quaternion.Euler (new Vector3 (0, 0, Random.value*360));
							gameWorldManager.InitParticle(ParticleType.Paint, TextAnchor.MiddleCenter, particlePosition, rotation, size, "Black");
							particlesCreated++;
						}			
					}
				}
				else {
					notRemovedQuadsCount++;
				}			
			}
		}

		if (notRemovedQuadsCount == 0) {
			ClearGeometry();
		}
		else if (removedQuadsCount > 0) {
			m.sharedMesh.vertices = verticesList.ToArray();
		}

		return removedQuadsCount;
	}
	
	/// <summary>
	/// Sets the layer of the new painting. If it is a removing paint (animation to remove after),
	/// it is placed in the default layer.
	/// </summary>
	/// <param name="removeQuadWhenAdded">If set to <c>true</c> remove quad when it is added.</param>
	/// <param name="z">Z position.</param>
	protected virtual void SetLayer(bool removeQuadWhenAdded, ref float z) {
		// The layer applies to the whole game object, so the most recently added quad decides it
		// for every quad in this mesh.
		if (removeQuadWhenAdded) {
			// Removing quads are moved to removingPaintingsZ through the ref parameter, so AddQuad
			// builds them at that depth.
			z = brushManager.removingPaintingsZ;
			gameObject.layer = LayerMask.NameToLayer ("Default");
		} 
		else {
			
			if (z < brushManager.GetPaintingsCameraMinZ()) {
				gameObject.layer = LayerMask.NameToLayer ("Default");
			}
			else {
				gameObject.layer = LayerMask.NameToLayer ("Paintings");
			}
		}
	}
	/// <summary>
	/// With isNewPack false the previous quad and this one are joined into a pack that is erased as
	/// a unit.
	/// </summary>
	public void AddQuad (bool doRecentVertexAnimation, bool removeQuadWhenAdded, Transform erasePoint,
	                     float minX, float minY, float z, float w, float h,
	                     float minUcoord, float minVcoord,
	                     float maxUcoord, float maxVcoord, bool isNewPack) 
	{
		int verticeCount = verticesList.Count;

		// Example: after one quad (6 indices) a joined quad creates pack [0,11]; the next joined
		// quad sees 11 equal to Count-1 (12-1) and extends it to [0,17]; otherwise a new pair
		// starts at the previous quad.
		if (!isNewPack && trianglesList.Count > 0) {
			if (paintPacks.Count == 0 || paintPacks[paintPacks.Count - 1] != trianglesList.Count - 1) {
				paintPacks.Add (trianglesList.Count - 6);
				paintPacks.Add (trianglesList.Count + 5);
			} else {
				paintPacks[paintPacks.Count - 1] = trianglesList.Count + 5;
			}
		}

		Vector3 v1, v2, v3, v4;
		Vector2 recentPaintedScaleIncrease = Vector2.zero;
		if (doRecentVertexAnimation) {
			// Example: w 2, h 1, factors 0.5 give extra (0.5, 0.25), so the quad starts at
			// (-0.5,-0.25)-(2.5,1.25) and UpdateRecentVertex shrinks it back to (0,0)-(2,1).
			recentPaintedScaleIncrease = new Vector2 (w*0.5f*brushManager.recentAddedExtraSizeFactorX,
			                                          h*0.5f*brushManager.recentAddedExtraSizeFactorY);
		}

		SetLayer (removeQuadWhenAdded, ref z);
		
		v1.x = minX - recentPaintedScaleIncrease.x;
		v1.y = minY - recentPaintedScaleIncrease.y;
		v1.z = z;
		
		v2.x = minX + w + recentPaintedScaleIncrease.x;
		v2.y = minY - recentPaintedScaleIncrease.y;
		v2.z = z;
		
		
		v3.x = minX + w + recentPaintedScaleIncrease.x;
		v3.y = minY + h + recentPaintedScaleIncrease.y;
		v3.z = z;
		
		v4.x = minX - recentPaintedScaleIncrease.x;
		v4.y = minY + h + recentPaintedScaleIncrease.y;
		v4.z = z;
			
		verticesList.Add (v1);
		verticesList.Add (v2);
		verticesList.Add (v3);
		verticesList.Add (v4);
		
		Vector2 uv1 = new Vector2 (minUcoord, minVcoord);
		Vector2 uv2 = new Vector2 (maxUcoord, minVcoord);
		Vector2 uv3 = new Vector2 (maxUcoord, maxVcoord);
		Vector2 uv4 = new Vector2 (minUcoord, maxVcoord);
		
		uvList.Add (uv1);
		uvList.Add (uv2);
		uvList.Add (uv3);
		uvList.Add (uv4);
		
		// Both triangles use the same winding over the four corners, with vertices 1 and 3 on the
		// shared diagonal.
		trianglesList.Add (1 + verticeCount);
		trianglesList.Add (3 + verticeCount);
		trianglesList.Add (2 + verticeCount);
		
		trianglesList.Add (3 + verticeCount);
		trianglesList.Add (1 + verticeCount);
		trianglesList.Add (0 + verticeCount);

		// Registered even without the grow animation, with zero extra size, so
		// OnRecentVertexFinished still fires on the next update.
		if (!removeQuadWhenAdded) {
			recentVertices.Add (0 + verticeCount);
			recentVertices.Add (1 + verticeCount);
			recentVertices.Add (2 + verticeCount);
			recentVertices.Add (3 + verticeCount);
			SetExtraSize (recentPaintedScaleIncrease);
		}

		hasChangedTriangles = true;
		hasChangedUVs = true;
		hasChangedVertices = true;
		isEmpty = false;
		paintCount ++;

		if (removeQuadWhenAdded) {
			// Must follow the triangle appends, since it reads the block at Count-6.
			AddToRemovedQuadAnimation(trianglesList.Count - 6, erasePoint);
		}
	}

	protected virtual void SetExtraSize (Vector2 extraSize) {
		recentVerticesExtraSize.Add (extraSize);
	}
	
	/// <summary>
	/// For each live quad, maps its center and size into terrain pixels and writes this paint's
	/// color into the reader wherever the brush mask is 'b' and the terrain pixel is
	/// physics-paintable.
	/// </summary>
	public void Repaint (Vector2 worldToPixelRatio, VD_Quad terrainQuad, ref TerrainTextureReader reader)
	{
		Vector2 tmp = Vector2.zero;
		
		for (int i = 0; i < trianglesList.Count; i += 6) {
			if (verticesList [trianglesList [i]].z != brushManager.removedBrushZ
			    && !removingVertices.Contains (trianglesList [i])) {
				float x = (verticesList [trianglesList [i + 5]].x + verticesList [trianglesList [i + 2]].x)*0.5f; 
				float y = (verticesList [trianglesList [i + 5]].y + verticesList [trianglesList [i + 2]].y) *0.5f; 
				terrainQuad.IsPointInsideQuad (new Vector2 (x, y), ref tmp);
				
				// tmp, filled by IsPointInsideQuad, is scaled by the terrain size and
				// worldToPixelRatio into pixel coordinates.
				int tx = (int)(tmp.x * terrainQuad.width * worldToPixelRatio.x);
				int ty = (int)(tmp.y * terrainQuad.height * worldToPixelRatio.y);
				
				// Corner offset 2 is top-right and 5 is bottom-left, so these are positive pixel
				// sizes of the quad.
				int width = (int)((verticesList [trianglesList [i + 2]].x - verticesList [trianglesList [i + 5]].x) * worldToPixelRatio.x);
				int height = (int)((verticesList [trianglesList [i + 2]].y - verticesList [trianglesList [i + 5]].y) * worldToPixelRatio.y);
				
				int startX = reader.CorrectX (tx - width / 2);
				int endX = reader.CorrectX (tx + width / 2);
				int startY = reader.CorrectY (ty - height / 2);
				int endY = reader.CorrectY (ty + height / 2);
				
				int row, column;
				
				// Both bounds are inclusive; the mask is sampled at the pixel's offset from the
				// start divided by width and height.
				for (row = startY; row <= endY; row++) {
					for (column = startX; column <= endX; column++) {
						char mask = brushManager.GetBrushFromColor (color).GetAlphaMaskValue (
							((float)(column - startX)) / ((float)width),
							((float)(row - startY)) / ((float)height)
						);

						TerrainBorder border;
						TerrainColor c = reader.GetTerrainColorAndBorder (column, row, out border);
							
						if (TerrainTextureReader.IsPhysicsPaintable (c, border) && mask == 'b') {
							reader.SetTerrainColor (column, row, color);
						}				
					}
				}
			}
		}	
	}

	public int CheckIfHasPaintOnCenterAndRemoveIfNot(Vector2 worldToTerrainPixelFactor, Vector2 terrainPixelToWorldFactor,
	                                                 Vector2 minTerrainPosition, ref TerrainTextureReader terrainReader,
	                                                 VD_Quad removePaintingsQuad) {
		int removedPaintsCount = 0;
		int notRemovedPaintsCount = 0;
		// Only erased quads are skipped here; quads still sliding out are checked too.
		for (int i = 0; i < trianglesList.Count; i +=6) {
			if (verticesList[trianglesList[i]].z != brushManager.removedBrushZ) {
				if (IsQuadInsideQuad (removePaintingsQuad, i)) { 
					// The quad center is made relative to minTerrainPosition before conversion to
					// pixels.
					float x = (verticesList[trianglesList[i + 5]].x + verticesList[trianglesList[i + 2]].x)*0.5f - minTerrainPosition.x;
					float y = (verticesList[trianglesList[i + 5]].y + verticesList[trianglesList[i + 2]].y)*0.5f - minTerrainPosition.y;

					// Checks a 2x2 pixel block ending at the center pixel: x*factor 10.7 gives col
					// 9 and row 10, so columns 9 and 10 are tested.
					int col = (int)(x*worldToTerrainPixelFactor.x)-1;
					int col2 = (int)(y*worldToTerrainPixelFactor.y)-1;
					int row = col+1;
					int row2 = col2+1;
					bool hasPainting = false;
					// A block touching the terrain edge is not read, leaves hasPainting false and
					// gets the quad erased.
					if (col > 0 && row < terrainReader.currentWidth-1 && col2 > 0 && row2 < terrainReader.currentHeight-1) {
						for (int j = col; j <= row && !hasPainting; j++) {
							for (int h = col2; h <= row2 && !hasPainting; h++) {
								hasPainting = terrainReader.GetTerrainColor (j, h) == color;
							}
						}
					}
					
					if (!hasPainting) {
						RemoveQuad(i);
						// Counts one per erase call, not the number of quads in its pack.
						removedPaintsCount++;
					}
					else {
						notRemovedPaintsCount++;
					}
				} 
				else {
					notRemovedPaintsCount++;
				}
			}
		}

		// Quads outside removePaintingsQuad count as kept, so geometry is cleared only when every
		// live quad was erased.
		if (notRemovedPaintsCount == 0) {
			ClearGeometry();
		}
		else if (removedPaintsCount > 0) {
			m.sharedMesh.vertices = verticesList.ToArray();
		}
		
		return removedPaintsCount;
	}

	public void UpdateMesh() {
		// Uploads only the arrays flagged since the last call; UV-only changes skip Optimize and
		// RecalculateBounds.
		if (hasChangedVertices) {
			m.sharedMesh.vertices = verticesList.ToArray();
		}

		if (hasChangedUVs) {
			m.sharedMesh.uv = uvList.ToArray();
		}

		if (hasChangedTriangles) {
			m.sharedMesh.triangles = trianglesList.ToArray();
		}

		if (hasChangedTriangles || hasChangedVertices) {
			m.sharedMesh.Optimize();
			m.sharedMesh.RecalculateBounds();
		}


		hasChangedVertices = false;
		hasChangedUVs = false;
		hasChangedTriangles = false;
	}
	
}
