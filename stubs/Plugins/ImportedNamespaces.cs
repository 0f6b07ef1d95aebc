// Stands in for outside namespaces that game files import but never use: WokSDK (DCIAPISO.cs),
// Wenzil.Console and CardTable (TestResonance.cs), DragonCrystalLib (GamePlayManager.cs) and
// Nomads.Extension (Chessman.cs). Each needs only to exist, so each holds one internal placeholder.

namespace WokSDK
{
	internal static class Placeholder { }
}

namespace Wenzil.Console
{
	internal static class Placeholder { }
}

namespace CardTable
{
	internal static class Placeholder { }
}

namespace DragonCrystalLib
{
	internal static class Placeholder { }
}

namespace Nomads.Extension
{
	internal static class Placeholder { }
}
