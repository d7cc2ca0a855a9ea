namespace YieldInstructionSpace { internal static class Unused { } }
