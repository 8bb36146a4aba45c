// Belvedex namespaces the game imports and takes nothing from.
namespace Belvedex.Ytl {
}
namespace Belvedex.Math {
}
namespace Belvedex.Collection {
}
