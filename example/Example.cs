// The start: plays BepInEx and the game.
#:project ../src/NoGhostFriendlyFire/NoGhostFriendlyFire.csproj
using RoR2;

// Registers the plugin's hooks, builds a Player body holding the Ghost item and fires the
// inventory hook by hand, then sends that body's damage to a Player and a Monster victim, printing
// whether each hit was rejected.
new NoGhostFriendlyFire.NoGhostFriendlyFire().Awake();
CharacterBody ghost = new CharacterBody(TeamIndex.Player);
ghost.inventory.Add(RoR2Content.Items.Ghost);
On.RoR2.CharacterBody.OnInventoryChanged(self => { }, ghost);
foreach (TeamIndex teamIndex in new[] { TeamIndex.Player, TeamIndex.Monster })
{
    DamageInfo damageInfo = new DamageInfo { attacker = ghost.gameObject };
    On.RoR2.HealthComponent.TakeDamage((self, info) => { }, new HealthComponent { body = new CharacterBody(teamIndex) }, damageInfo);
    Console.WriteLine($"Ghost hits {teamIndex}: rejected {damageInfo.rejected}");
}
