// Stand-in for namespaces the game only imports (UniLinq, CGGameData, AssemblyCSharp, Extensions, DG.Tweening, GooglePlayGames.BasicApi.*, UnityEngine.UI): nothing of them is called; one internal type each keeps the namespace in the assembly.
namespace UniLinq
{
	internal static class NamespaceMarker { }
}

namespace CGGameData
{
	internal static class NamespaceMarker { }
}

namespace AssemblyCSharp
{
	internal static class NamespaceMarker { }
}

namespace Extensions
{
	internal static class NamespaceMarker { }
}

namespace DG.Tweening
{
	internal static class NamespaceMarker { }
}

namespace GooglePlayGames.BasicApi
{
	internal static class NamespaceMarker { }
}

namespace GooglePlayGames.BasicApi.Events
{
	internal static class NamespaceMarker { }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	internal static class NamespaceMarker { }
}

namespace UnityEngine.UI
{
	internal static class NamespaceMarker { }
}
