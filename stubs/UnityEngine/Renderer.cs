// Stand-in for the Unity engine (UnityEngine.Renderer): draws nothing; holds its materials and sorting.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material[] _materials = new Material[0];

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        // Unity gives the renderer its own material when it has none to hand out; a blank one here.
        public Material material
        {
            get
            {
                if (_materials.Length == 0)
                {
                    _materials = new[] { new Material() };
                }
                return _materials[0];
            }
            set
            {
                if (_materials.Length == 0)
                {
                    _materials = new[] { value };
                }
                else
                {
                    _materials[0] = value;
                }
            }
        }

        public Material[] materials
        {
            get { return (Material[])_materials.Clone(); }
            set { _materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        public Material[] sharedMaterials
        {
            get { return _materials; }
            set { _materials = value ?? new Material[0]; }
        }

        public string sortingLayerName { get; set; }

        public int sortingOrder { get; set; }
    }
}
