/*
 * Tells a local variable (0) apart from a method argument (1).
 */
namespace MsgPack.Compiler
{
	public enum VariableType
	{
		Local,
		Arg
	}
}
