// Stand-in for the game's generated hook assembly: the On.* events that the plug-ins in src/
// subscribe. A hooked method runs its hooks around its own body, each hook getting the next one
// as orig, so a hook that skips orig skips the body. Not the real hook assembly.
using System;

namespace On
{
    internal static class Hooks
    {
        internal static TOrig Chain<THook, TOrig>(THook hooks, TOrig body, Func<THook, TOrig, TOrig> bind) where THook : Delegate
        {
            foreach (THook hook in hooks?.GetInvocationList() ?? new Delegate[0])
            {
                body = bind(hook, body);
            }
            return body;
        }
    }
}

namespace On.RoR2
{
    public static class Chat
    {
        public delegate void orig_SendPlayerPausedMessage(string playerName);
        public delegate void hook_SendPlayerPausedMessage(orig_SendPlayerPausedMessage orig, string playerName);
        public delegate void orig_SendPlayerResumedMessage(string playerName);
        public delegate void hook_SendPlayerResumedMessage(orig_SendPlayerResumedMessage orig, string playerName);
        /// <summary>
        /// These hooks are plain static fields, so a test can assign null to drop every hook at
        /// once. The real On.* members are events, which outside code can only add to or remove
        /// from.
        /// </summary>
        public static hook_SendPlayerPausedMessage SendPlayerPausedMessage;
        public static hook_SendPlayerResumedMessage SendPlayerResumedMessage;
        internal static orig_SendPlayerPausedMessage ChainPaused(orig_SendPlayerPausedMessage body) => Hooks.Chain(SendPlayerPausedMessage, body, (hook, orig) => name => hook(orig, name));
        internal static orig_SendPlayerResumedMessage ChainResumed(orig_SendPlayerResumedMessage body) => Hooks.Chain(SendPlayerResumedMessage, body, (hook, orig) => name => hook(orig, name));
    }
}

namespace On.RoR2.UI
{
    public static class PauseScreenController
    {
        public delegate void orig_Awake(global::RoR2.UI.PauseScreenController self);
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.UI.PauseScreenController self);
        public static hook_Awake Awake;
        internal static orig_Awake Chain(orig_Awake body) => Hooks.Chain(Awake, body, (hook, orig) => self => hook(orig, self));
    }
}

namespace On.RoR2.Items
{
    public static class ContagiousItemManager
    {
        public delegate void orig_Init();
        public delegate void hook_Init(orig_Init orig);
        public static hook_Init Init;
        internal static orig_Init Chain(orig_Init body) => Hooks.Chain(Init, body, (hook, orig) => () => hook(orig));
    }
}

namespace On.EntityStates.BrotherMonster
{
    public static class SkySpawnState
    {
        public delegate void orig_OnEnter(global::EntityStates.BrotherMonster.SkySpawnState self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.BrotherMonster.SkySpawnState self);
        public static hook_OnEnter OnEnter;
        internal static orig_OnEnter Chain(orig_OnEnter body) => Hooks.Chain(OnEnter, body, (hook, orig) => self => hook(orig, self));
    }

    public static class SkyLeapDeathState
    {
        public delegate void orig_OnEnter(global::EntityStates.BrotherMonster.SkyLeapDeathState self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.BrotherMonster.SkyLeapDeathState self);
        public static hook_OnEnter OnEnter;
        internal static orig_OnEnter Chain(orig_OnEnter body) => Hooks.Chain(OnEnter, body, (hook, orig) => self => hook(orig, self));
    }
}
