// Stand-in for Unity's renderers: a Renderer keeps the materials it draws with (nothing is drawn);
// MeshRenderer and SkinnedMeshRenderer are its kinds for plain and for animated meshes.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_sharedMaterials = new Material[0];

        /// <summary>A copy of the renderer's materials; assigning an array replaces them.</summary>
        public Material[] sharedMaterials
        {
            get => (Material[])m_sharedMaterials.Clone();
            set => m_sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}
