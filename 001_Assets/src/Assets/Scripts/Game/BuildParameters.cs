/*
 * Compile-time constants that describe the build: whether it is a test build, its source reference
 * and hashes, and a fixed UTC build timestamp.
 */
using System;

namespace Assets.Scripts.Game
{
    public static class BuildParameters
    {
        public const bool IsTestBuild = true;
        public const string CodeOrigin = "refs/heads/development";
        public const string CommitHash = "a0a1c00801d9beba74d7fe73863401e6a1c93776";
        public const string CodeHash = "739148006652586c757befcd85e1ebb0c2c0bfa8";

        public static readonly DateTime BuildTime = new DateTime(2026, 8, 1, 0, 0, 0, DateTimeKind.Utc);
    }
}
