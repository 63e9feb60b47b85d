// Namespaces that some pages import but from which they use nothing.
namespace DotnetControl { }
namespace DotLite.Common { }
namespace DotLite.Model { }
namespace DNHelper { }
namespace Lib.Security { }
