// Namespaces that the entry renderers import and that hold nothing they use.
namespace TalmeDor.UK.Helpers { }

namespace TalmeDor.UK.Resources { }
