// Stand-in for the spine-csharp attachment types that src/Spine/AttachmentLoader.cs names (Spine runtime not available here): empty, nothing draws.
namespace Spine
{
    public class RegionAttachment { }
    public class MeshAttachment { }
    public class BoundingBoxAttachment { }
    public class PathAttachment { }
    public class PointAttachment { }
    public class ClippingAttachment { }
}
