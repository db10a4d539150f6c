// Namespaces the game's files name in using lines only.
namespace Extensions.Asserts { }
namespace gang_of_four.Iterator { }
namespace GameDataEditor { }
namespace Friend { }
namespace BattleConnectDataTypes { }
namespace HgModel { }
namespace HgResponse { }
namespace Master { }
namespace Consts { }
namespace CoroutineExtention { }
