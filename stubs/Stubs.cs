// Plain stand-ins for the game, Unity, BepInEx and the game's hooks: only what the plugin uses; no IL to edit.
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil.Cil;
using RoR2;
using UnityEngine;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the Unity, BepInEx, RoR2 and MonoMod types the plugin touches, so the hooks can be
    /// driven from plain code.
    /// </summary>
    public class Object
    {
        /// <summary>
        /// Only null gives false here, while Unity's operator also gives false for a destroyed
        /// object.
        /// </summary>
        public static implicit operator bool(Object obj) => obj != null;
    }
    public class GameObject : Object
    {
        private readonly MonoBehaviour[] components;
        public GameObject(params MonoBehaviour[] components)
        {
            this.components = components;
            Array.ForEach(components, component => component.gameObject = this);
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }
    public class MonoBehaviour : Object
    {
        public GameObject gameObject;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }
}

namespace BepInEx
{
    public class BepInPlugin : Attribute { public BepInPlugin(string GUID, string Name, string Version) { } }
    public class BaseUnityPlugin : MonoBehaviour { }
}

namespace RoR2
{
    public class ItemDef { }
    public static class RoR2Content { public static class Items { public static ItemDef Ghost = new ItemDef(); } }
    public class Inventory : List<ItemDef> { public int GetItemCount(ItemDef itemDef) => this.Count(item => item == itemDef); }
    public enum TeamIndex { Player, Monster }
    public class TeamComponent : MonoBehaviour { public TeamIndex _teamIndex; public TeamIndex teamIndex => _teamIndex; }
    public class DamageInfo { public GameObject attacker; public bool rejected; }
    public class HealthComponent { public CharacterBody body; }
    public class HurtBox { }
    public class BullseyeSearch { public TeamMask teamMaskFilter; }
    public class GenericOwnership : UnityEngine.Object { public GameObject ownerObject; }
    public class GrandParentSunController { public GenericOwnership ownership; public BullseyeSearch bullseyeSearch = new BullseyeSearch(); }

    public struct TeamMask
    {
        public int mask;
        public static TeamMask all => new TeamMask { mask = ~0 };
        public void RemoveTeam(TeamIndex teamIndex) => mask &= ~(1 << (int)teamIndex);
    }
    public class CharacterBody : MonoBehaviour
    {
        public Inventory inventory = new Inventory();
        public TeamComponent teamComponent;
        public CharacterBody(TeamIndex teamIndex)
        {
            teamComponent = new TeamComponent { _teamIndex = teamIndex };
            new GameObject(this, teamComponent);
        }
    }
}

namespace EntityStates
{
    public class EntityState { public CharacterBody characterBody; public TeamComponent teamComponent; }
}

namespace On.RoR2
{
    public static class CharacterBody
    {
        public delegate void orig_OnInventoryChanged(global::RoR2.CharacterBody self);
        public delegate void orig_OnDestroy(global::RoR2.CharacterBody self);
        /// <summary>
        /// Each hook is a plain delegate field that callers invoke directly with their own orig,
        /// whereas MonoMod's generated hooks are events that run when the game calls the method.
        /// </summary>
        public static Action<orig_OnInventoryChanged, global::RoR2.CharacterBody> OnInventoryChanged;
        public static Action<orig_OnDestroy, global::RoR2.CharacterBody> OnDestroy;
    }
    public static class HealthComponent
    {
        public delegate void orig_TakeDamage(global::RoR2.HealthComponent self, DamageInfo damageInfo);
        public static Action<orig_TakeDamage, global::RoR2.HealthComponent, DamageInfo> TakeDamage;
    }
    public static class GrandParentSunController
    {
        public delegate void orig_SearchForTargets(global::RoR2.GrandParentSunController self, List<HurtBox> dest);
        public static Action<orig_SearchForTargets, global::RoR2.GrandParentSunController, List<HurtBox>> SearchForTargets;
    }
}

namespace IL.EntityStates.ClayBoss
{
    public static class Recover { public static MonoMod.Cil.ILContext.Manipulator FireTethers; }
}

namespace MonoMod.Cil
{
    public enum MoveType { After }
    public class ILContext { public delegate void Manipulator(ILContext il); }
    public class ILCursor
    {
        public ILCursor(ILContext context) { }
        /// <summary>
        /// Always false here, so IL edits never find their spot, while MonoMod's version searches
        /// the method body and moves the cursor on a match.
        /// </summary>
        public bool TryGotoNext(MoveType moveType, Func<Instruction, bool> predicate) => false;
        /// <summary>
        /// Emits nothing here, whereas MonoMod inserts the instruction at the cursor.
        /// </summary>
        public void Emit(OpCode opCode, object operand = null) { }
        public void EmitDelegate<T>(T action) { }
    }
    public static class ILPatternMatchingExt
    {
        /// <summary>
        /// Always false here, whereas MonoMod tests for a stfld of the named field.
        /// </summary>
        public static bool MatchStfld<T>(this Instruction instruction, string name) => false;
    }
}
