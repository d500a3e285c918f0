using Xunit;

// Tests that share the game's static state (GameDataManager/UserDataManager singletons, the engine loop)
// run one at a time in this collection.
[CollectionDefinition("game", DisableParallelization = true)]
public class GameCollection
{
}
