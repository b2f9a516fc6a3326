/*
 * Names the terrain layer that dominates the splat map under a world position. It reads the layer
 * weights of the single alphamap cell under that point and picks the heaviest.
 */
using UnityEngine;

public class TerrainChecker
{
    private float[] GetTextureMix(Vector3 position, Terrain terrain)
    {
        Vector3 terrainPosition = terrain.transform.position;
        TerrainData terrainData = terrain.terrainData;
        // Maps the world offset to an alphamap cell, e.g. x 50 on a 100-wide terrain with a
        // 512-wide map gives cell 256. Min clamps the far edge, where 512 would fall outside, to
        // 511.
        int _mapPositionX = Mathf.Min(Mathf.RoundToInt((position.x - terrainPosition.x) / terrainData.size.x * terrainData.alphamapWidth), terrainData.alphamapWidth - 1);
        int _mapPositionZ = Mathf.Min(Mathf.RoundToInt((position.z - terrainPosition.z) / terrainData.size.z * terrainData.alphamapHeight), terrainData.alphamapHeight - 1);

        float[,,] splatMapData = terrainData.GetAlphamaps(_mapPositionX, _mapPositionZ, 1, 1);
        // The third dimension holds one weight per terrain layer.
        float[] cellMix = new float[splatMapData.GetUpperBound(2) + 1];

        for(int i = 0; i < cellMix.Length; i++)
            cellMix[i] = splatMapData[0, 0, i];

        return cellMix;
    }

    public string GetTerrainName(Vector3 position, Terrain terrain, bool debugging = false)
    {
        float[] _texMix = GetTextureMix(position, terrain);
        // The strict comparison keeps the earliest layer on a tie, and index 0 is returned when
        // every weight is zero.
        float _strongest = 0;
        int _maxIndex = 0;
        for(int i = 0; i < _texMix.Length; i++)
            if(_texMix[i] > _strongest)
            {
                _maxIndex = i;
                _strongest = _texMix[i];
            }
        return terrain.terrainData.terrainLayers[_maxIndex].name;
    }
}
