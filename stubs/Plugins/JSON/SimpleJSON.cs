// Stand-in for the SimpleJSON library: the game only names its namespace (NativeInterfacePlugin's using line).
namespace SimpleJSON { }
