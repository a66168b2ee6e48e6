// namespaces that the tree imports but that hold no types
namespace Ixvalin.sdk
{
}

namespace Ixvalin.Scripting
{
}

namespace IxbeNix.Tween.Extensions
{
}

namespace IxbeNix.Tween.Apply
{
}

namespace IxbeNix.MVVM
{
}

namespace Ixvalin.Cloud
{
}

namespace Ixvalin.Storage.Provider
{
}

namespace Ixvalin.Video
{
}

namespace Ixvalin.ComponentModel.Exceptions
{
}

namespace Ixvalin.Coroutines
{
}
