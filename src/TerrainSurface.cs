using UnityEngine;

public class TerrainSurface : MonoBehaviour {

	/// <summary>
	/// Returns null with no active terrain or no terrain data. Otherwise it returns one weight per
	/// terrain texture.
	/// </summary>
	public static float[] GetTextureMix (Vector3 worldPos)
	{
		Terrain terrain = Terrain.activeTerrain;
		if (terrain == null)
			return null;
		
		TerrainData terrainData = terrain.terrainData;
		Vector3 terrainPos = terrain.transform.position;
		
		if (terrainData == null)
			return null;
		
		// returns an array containing the relative mix of textures
		// on the main terrain at this world position.
		//
		// The number of values in the array will equal the number
		// of textures added to the terrain.
		
		// calculate which splat map cell the worldPos falls within (ignoring y)
		int mapX = (int)(((worldPos.x - terrainPos.x) / terrainData.size.x) * terrainData.alphamapWidth);
		// World position is scaled to alphamap cells. For example, a terrain at x 0 that is 1000
		// wide with 512 cells gives 0.25 × 512 = 128 for worldPos.x 250. worldPos must lie over
		// the terrain, or the cell falls outside the alphamap.
		int mapZ = (int)(((worldPos.z - terrainPos.z) / terrainData.size.z) * terrainData.alphamapHeight);
		
		// get the splat data for this cell as a 1x1xN 3d array (where N = number of textures)
		float[,,] splatmap = terrainData.GetAlphamaps(mapX,mapZ, 1, 1);
		
		// extract the 3D array data to a 1D array:
		float[] cellMix = new float[splatmap.GetUpperBound(2) + 1];
		
		for(int n=0; n<cellMix.Length; ++n)
		{
			cellMix[n] = splatmap[0,0,n];
		}
		
		return cellMix;
	}
	
	/// <summary>
	/// Ties keep the lower index, and if every weight is zero or there is no terrain the result is 0.
	/// </summary>
	public static int GetMainTexture (Vector3 worldPos)
	{
		// returns the zero-based index of the most dominant texture
		// on the main terrain at this world position.
		float[] mix = GetTextureMix(worldPos);
		
		float maxMix = 0;
		int maxIndex = 0;

		// loop through each mix value and find the maximum
		for(int n=0; mix != null && n<mix.Length; ++n)
		{
			if(mix[n] > maxMix)
			{
				maxIndex = n;
				maxMix = mix[n];
			}
		}
			
		return maxIndex;
	}
}
