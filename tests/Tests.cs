// Tests of the plugin's jobs.
#:package xunit.v3@4.0.3
#:project ../src/NoGhostFriendlyFire/NoGhostFriendlyFire.csproj
using RoR2;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the plugin's hooks by invoking them directly with no-op originals, then checks the
/// rejected flag on the damage and the team mask on a sun's search.
/// </summary>
public class PluginTests
{
    /// <summary>
    /// Registers the plugin's hooks once for the whole class, before any test invokes them.
    /// </summary>
    static PluginTests()
    {
        new NoGhostFriendlyFire.NoGhostFriendlyFire().Awake();
    }

    private static CharacterBody Ghost()
    {
        CharacterBody body = new CharacterBody(TeamIndex.Player);
        body.inventory.Add(RoR2Content.Items.Ghost);
        // Adding to the inventory list calls no hook, so the inventory hook is fired by hand.
        On.RoR2.CharacterBody.OnInventoryChanged(self => { }, body);
        return body;
    }

    private static bool Rejected(GameObject attacker, TeamIndex teamIndex = TeamIndex.Player)
    {
        DamageInfo damageInfo = new DamageInfo { attacker = attacker };
        // The victim is a fresh body on the given team, and the no-op orig leaves rejected to the
        // plugin's hook alone.
        On.RoR2.HealthComponent.TakeDamage((self, info) => { }, new HealthComponent { body = new CharacterBody(teamIndex) }, damageInfo);
        return damageInfo.rejected;
    }

    [Fact]
    public void GhostDamageIsRejectedOnlyOnItsOwnTeam()
    {
        CharacterBody ghost = Ghost(), destroyed = Ghost();
        Assert.True(Rejected(ghost.gameObject));
        // Covers a ghost hitting another team, a non-ghost Player body, and a bare GameObject with
        // no components.
        Assert.False(Rejected(ghost.gameObject, TeamIndex.Monster) || Rejected(new CharacterBody(TeamIndex.Player).gameObject) || Rejected(new GameObject()));
        ghost.inventory.Clear();
        On.RoR2.CharacterBody.OnInventoryChanged(self => { }, ghost);
        On.RoR2.CharacterBody.OnDestroy(self => { }, destroyed);
        Assert.False(Rejected(ghost.gameObject) || Rejected(destroyed.gameObject));
    }

    [Fact]
    public void GhostSunSearchesEveryTeamButItsOwners()
    {
        GrandParentSunController sun = new GrandParentSunController { ownership = new GenericOwnership { ownerObject = Ghost().gameObject } };
        On.RoR2.GrandParentSunController.SearchForTargets((self, dest) => { }, sun, null);
        // Player is 0, so the expected mask is ~1, every bit set except Player's.
        Assert.Equal(~(1 << (int)TeamIndex.Player), sun.bullseyeSearch.teamMaskFilter.mask);
    }
}
