// Stand-in for the SVG Importer asset's types the scripts use. The asset is not on this machine;
// art is blank: an SVGAsset is only a name, and nothing is drawn.
using UnityEngine;

namespace SVGImporter
{
    public sealed class SVGAsset : Object
    {
        public SVGAsset(string name) { this.name = name; }
    }

    public class SVGRenderer : MonoBehaviour
    {
        public SVGAsset vectorGraphics;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class SVGImage : MonoBehaviour
    {
        public Color color = Color.white;
    }
}
