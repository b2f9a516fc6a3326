// Stand-in for UnityEngine.Terrain, TerrainData and TerrainLayer (Unity engine): the terrain's size, layers and the alphamap of layer weights.
namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        [SerializeField] private TerrainData _terrainData;
        public TerrainData terrainData { get => _terrainData; set => _terrainData = value; }
    }

    public class TerrainLayer : Object { }

    public class TerrainData : Object
    {
        private TerrainLayer[] _layers = new TerrainLayer[0];
        private int _resolution = 16;
        private float[,,] _alphamaps = new float[16, 16, 0];

        public Vector3 size { get; set; } = Vector3.one;
        public int alphamapResolution { get => _resolution; set { _resolution = value; Resize(); } }
        public int alphamapWidth => _resolution;
        public int alphamapHeight => _resolution;
        public int alphamapLayers => _layers.Length;
        public TerrainLayer[] terrainLayers { get => _layers; set { _layers = value ?? new TerrainLayer[0]; Resize(); } }

        private void Resize()
        {
            var map = new float[_resolution, _resolution, _layers.Length];
            for (int y = 0; y < _resolution; y++)
                for (int x = 0; x < _resolution; x++)
                    for (int l = 0; l < _layers.Length; l++)
                        if (y < _alphamaps.GetLength(0) && x < _alphamaps.GetLength(1) && l < _alphamaps.GetLength(2)) map[y, x, l] = _alphamaps[y, x, l];
            _alphamaps = map;
        }

        // Maps are indexed [y, x, layer], as Unity's are.
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            var result = new float[height, width, _layers.Length];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < _layers.Length; l++) result[j, i, l] = _alphamaps[y + j, x + i, l];
            return result;
        }
        /// <summary>
        /// Extra layers in the map are dropped here; Unity throws when the layer count differs.
        /// </summary>
        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            for (int j = 0; j < map.GetLength(0); j++)
                for (int i = 0; i < map.GetLength(1); i++)
                    for (int l = 0; l < map.GetLength(2) && l < _layers.Length; l++) _alphamaps[y + j, x + i, l] = map[j, i, l];
        }
    }
}
