/*
 * Stops characters carrying the Ghost item from hurting or targeting their own team.
 * Inventory-change and destroy hooks keep the shared static ghostBodies list matching the bodies
 * that hold at least one Ghost. The damage, sun-targeting and tether hooks all consult that list.
 * Damage from a listed attacker on the victim's team is marked rejected before the original
 * handler runs, and both targeting hooks remove the ghost's own team from the search filter.
 */
using BepInEx;
using RoR2;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using EntityStates;
using System.Collections.Generic;

namespace NoGhostFriendlyFire
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class NoGhostFriendlyFire : BaseUnityPlugin
    {
        public const string PluginGUID = "com.obteren.noghostfriendlyfire";
        public const string PluginName = "No Ghost Friendly Fire";
        public const string PluginVersion = "1.0.0";

        /// <summary>
        /// A body appears here at most once, because every add and remove is guarded by Contains.
        /// </summary>
        public static List<CharacterBody> ghostBodies = new List<CharacterBody>();

        public void Awake()
        {
            On.RoR2.CharacterBody.OnInventoryChanged += CharacterBody_OnInventoryChanged;
            On.RoR2.CharacterBody.OnDestroy += CharacterBody_OnDestroy;
            On.RoR2.HealthComponent.TakeDamage += HealthComponent_TakeDamage;
            On.RoR2.GrandParentSunController.SearchForTargets += GrandParentSunController_SearchForTargets;
            IL.EntityStates.ClayBoss.Recover.FireTethers += Recover_FireTethers;
        }

        private void CharacterBody_OnInventoryChanged(On.RoR2.CharacterBody.orig_OnInventoryChanged orig, CharacterBody self)
        {
            orig(self);
            // This runs after orig so the count reflects the updated inventory. For example,
            // losing the last Ghost gives a count of 0 and removes the body.
            bool hasGhost = self.inventory.GetItemCount(RoR2Content.Items.Ghost) > 0;
            if (ghostBodies.Contains(self) && !hasGhost) ghostBodies.Remove(self);
            else if (!ghostBodies.Contains(self) && hasGhost) ghostBodies.Add(self);
        }

        private void CharacterBody_OnDestroy(On.RoR2.CharacterBody.orig_OnDestroy orig, CharacterBody self)
        {
            orig(self);
            // Without this, destroyed bodies would remain in the static list.
            if (ghostBodies.Contains(self)) ghostBodies.Remove(self);
        }

        private void HealthComponent_TakeDamage(On.RoR2.HealthComponent.orig_TakeDamage orig, HealthComponent self, DamageInfo damageInfo)
        {
            if (!damageInfo.rejected)
            {
                // Damage with no attacker, or to a victim without a body or team, passes through
                // unchanged.
                if (damageInfo.attacker && self.body && self.body.teamComponent)
                {
                    CharacterBody attackerBody = damageInfo.attacker.GetComponent<CharacterBody>();
                    // Any exception here is swallowed, so that damage proceeds unfiltered. An
                    // attacker without a CharacterBody or TeamComponent is one such case.
                    try
                    {
                        if (attackerBody.GetComponent<TeamComponent>()._teamIndex == self.body.teamComponent.teamIndex)
                            if (ghostBodies.Contains(attackerBody))
                                damageInfo.rejected = true;
                    }
                    catch { }
                }
            }
            // Runs in every case, so the rejected flag set above reaches the original handler.
            orig(self, damageInfo);
        }

        private void GrandParentSunController_SearchForTargets(On.RoR2.GrandParentSunController.orig_SearchForTargets orig, GrandParentSunController self, List<HurtBox> dest)
        {
            if (self.ownership && self.ownership.ownerObject)
            {
                CharacterBody ownerBody = self.ownership.ownerObject.GetComponent<CharacterBody>();
                if (ghostBodies.Contains(ownerBody) && ownerBody.teamComponent)
                {
                    // The filter starts from all teams and then drops the owner's, leaving only
                    // other teams eligible.
                    self.bullseyeSearch.teamMaskFilter = TeamMask.all;
                    self.bullseyeSearch.teamMaskFilter.RemoveTeam(ownerBody.teamComponent.teamIndex);
                }
            }
            orig(self, dest);
        }

        private void Recover_FireTethers(ILContext il)
        {
            ILCursor c = new ILCursor(il);

            // If no store to teamMaskFilter is found, the method is left unpatched.
            if (c.TryGotoNext(MoveType.After, x => x.MatchStfld<BullseyeSearch>("teamMaskFilter")))
            {
                // Duplicates the value left on the stack after the store. The delegate consumes
                // that copy together with the state from argument 0, which leaves the original
                // value for the following instructions.
                c.Emit(OpCodes.Dup);
                c.Emit(OpCodes.Ldarg, 0);
                c.EmitDelegate<System.Action<BullseyeSearch, EntityState>>(
                    (bullseyeSearch, entityState) =>
                    {
                        // Only listed bodies with a team component are affected; all others keep
                        // the game's filter.
                        if (entityState.characterBody && ghostBodies.Contains(entityState.characterBody) && entityState.teamComponent)
                            bullseyeSearch.teamMaskFilter.RemoveTeam(entityState.teamComponent.teamIndex);
                    }
               );
            }
        }
    }
}
