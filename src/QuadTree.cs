using UnityEngine;
using System.Collections;
using System.Collections.Generic;


// QuadTree class, with several helpers
// ============================================================================

public class QuadTree {

	/// <summary>
	/// Node idents are strings whose first character is the root. Each further digit from 0 to 3
	/// picks a quadrant, so the string length equals the level.
	/// </summary>
	private Bounds rootAABB;
	private Dictionary<string, float> cache;
	private Queue<string> cachedIdents;
	private int maxCacheCount;
	private int depth;

	public QuadTree(Bounds bounds, int treeDepth, int maxCached = 1000) {

		rootAABB = bounds;
		
		cache = new Dictionary<string, float>(maxCached);
		cachedIdents = new Queue<string>(maxCached);
		maxCacheCount = maxCached;
		depth = treeDepth;
	}
	
	/// <summary>
	/// For example, "0" has the children "00", "01", "02" and "03".
	/// </summary>
	public string[] GetChildren(string ident) {
	    return new string[] { ident+"0", ident+"1", ident+"2", ident+"3" };
	}
	
	public string GetChild(string ident, int i) {
	    return ident+i.ToString();
	}
	
	/// <summary>
	/// A node is a leaf when its level reaches the configured depth.
	/// </summary>
	public bool IsLeaf(string ident) {
	    return ident.Length==depth;
	}
	
	public int GetLevel(string ident) {
	    return ident.Length;
	}
	
	/// <summary>
	/// Results are cached per ident only, ignoring p. When full, the oldest entry is evicted first
	/// (FIFO).
	/// </summary>
	public float SqrDistance_deprec(string ident, Vector3 p) {
		if(!cache.ContainsKey(ident)) {
			if(cachedIdents.Count>=maxCacheCount) {
				cache.Remove(cachedIdents.Dequeue());
			}
			
			Bounds aabb = GetAABB(ident);
			float d = aabb.SqrDistance(p);
			cachedIdents.Enqueue(ident);
			cache.Add(ident, d);
		}
		
		return cache[ident];
	}
	
	public float SqrDistance(string ident, Vector3 p) {
		return GetAABB(ident).SqrDistance(p);
	}

	/**
	 * Find the BoundingBox of a node.
	 * 
	 * Iterate on the Child. To find the node centre.
	 * Return the Bounding Box corresponding to this centre.
	 */
	public Bounds GetAABB(string ident) {
	    
		// Only the x size is used, so the root is treated as square in x and z.
		float size = rootAABB.size.x;
		
		//size of a child level
		float size_node = size / Mathf.Pow(2, ident.Length - 1);
		
		float xc = rootAABB.center.x*2;
		float yc = rootAABB.center.y*2;
		float zc = rootAABB.center.z*2;
		
	    
	    //ignoring first char, find the bounding box center for node
		//--------------------------------------------------------------
	    for(int i=1; i<ident.Length; i++) {
		char c = ident[i];
		// The offset halves at each level: size/2 for the second character, size/4 for the third.
		float quarter = size * Mathf.Pow(0.5f, i);
		
		// 0 is -x+z, 1 is -x-z, 2 is +x+z, and any other character is +x-z.
		if(c=='0') {		    
			xc-= quarter;
			zc+= quarter;
		}
		else if(c=='1') {
			xc-= quarter;
			zc-= quarter;
		}
		else if(c=='2') {
			xc+= quarter;
			zc+= quarter;
		}
		else {
			xc+= quarter;
			zc-= quarter;
		}
	    }

        //Reconstruct a whole BoundingBox from this node center.
        //return the bounding box
		return new Bounds(new Vector3(xc * 0.5f, yc * 0.5f, zc * 0.5f), new Vector3(size_node, rootAABB.size.y, size_node));
	}
}
