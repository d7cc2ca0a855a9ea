// Stand-in for the namespace YieldInstructionSpace that four scripts import and use nothing from; an empty
// namespace does not exist in a compiled assembly, so it holds one unused type.
namespace YieldInstructionSpace { internal static class Unused { } }
