// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer and Mesh (Unity engine): hold the materials, mesh and blend shape weights the game sets.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private Material[] _materials = new Material[0];
        private readonly HashSet<Material> _instances = new HashSet<Material>();

        public bool enabled { get => _enabled; set => _enabled = value; }
        /// <summary>
        /// A box at the transform's position sized by its lossy scale, whereas Unity's bounds
        /// enclose the rendered mesh.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set { if (_materials.Length == 0) _materials = new Material[1]; _materials[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])_materials.Clone(); set => _materials = value == null ? new Material[0] : (Material[])value.Clone(); }

        // Reading material(s) gives this renderer its own copies of the shared materials, as Unity does.
        public Material material { get => materials.FirstOrDefault(); set => sharedMaterial = value; }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _materials.Length; i++)
                    if (_materials[i] != null && !_instances.Contains(_materials[i]))
                    {
                        _materials[i] = new Material(_materials[i]) { name = _materials[i].name + " (Instance)" };
                        _instances.Add(_materials[i]);
                    }
                return sharedMaterials;
            }
            set => sharedMaterials = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh _sharedMesh;
        [SerializeField] private List<float> _blendShapeWeights = new List<float>();

        public Mesh sharedMesh { get => _sharedMesh; set => _sharedMesh = value; }
        public float GetBlendShapeWeight(int index) => index < _blendShapeWeights.Count ? _blendShapeWeights[index] : 0f;
        public void SetBlendShapeWeight(int index, float value)
        {
            while (_blendShapeWeights.Count <= index) _blendShapeWeights.Add(0f);
            _blendShapeWeights[index] = value;
        }
    }

    public class Mesh : Object
    {
        private readonly List<string> _blendShapes = new List<string>();
        public int blendShapeCount => _blendShapes.Count;
        /// <summary>
        /// Only the shape's name is kept and the weight and deltas are dropped, whereas Unity
        /// stores them as a frame of the shape.
        /// </summary>
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            if (!_blendShapes.Contains(shapeName)) _blendShapes.Add(shapeName);
        }
    }
}
