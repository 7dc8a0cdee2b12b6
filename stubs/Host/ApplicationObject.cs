// Stand-in for the host program's application object type.
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ApplicationObject
{
    public interface IApplicationObject : IObject
    {
    }
}
