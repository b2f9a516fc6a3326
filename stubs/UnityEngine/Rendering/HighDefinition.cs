// Stand-in for UnityEngine.Rendering's Volume and VolumeProfile and UnityEngine.Rendering.HighDefinition's DecalProjector (HDRP): hold what the game sets.
namespace UnityEngine.Rendering
{
    public class VolumeProfile : ScriptableObject { }

    public class Volume : Behaviour
    {
        [SerializeField] private VolumeProfile _profile;
        public VolumeProfile profile { get => _profile; set => _profile = value; }
    }
}

namespace UnityEngine.Rendering.HighDefinition
{
    public class DecalProjector : Behaviour
    {
        [SerializeField] private Material _material;
        [SerializeField] private Vector3 _size = Vector3.one;
        public Material material { get => _material; set => _material = value; }
        public Vector3 size { get => _size; set => _size = value; }
    }
}
