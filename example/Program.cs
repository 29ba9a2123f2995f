// The host's part: adds the plug-in as a component, as BepInEx and the engine do, and plays the
// stand-in game through its jobs.
using System;
using CrossbowSaveCharge;
using UnityEngine;

new GameObject().AddComponent<CrossbowSaveChargePlugin>();
// The tests expect only the local player's charges to be saved, so this player is also assigned to
// Player.m_localPlayer.
Player player = Player.m_localPlayer = new Player();
ItemDrop.ItemData crossbow = new ItemDrop.ItemData();
crossbow.m_shared.m_name = "Crossbow";
crossbow.m_shared.m_skillType = Skills.SkillType.Crossbows;
crossbow.m_shared.m_attack.m_requiresReload = true;
ItemDrop.ItemData sword = new ItemDrop.ItemData();
sword.m_shared.m_name = "Sword";

void Show(string step) {
    Console.WriteLine(step + ": in hand " + player.GetCurrentWeapon().m_shared.m_name +
        ", IsWeaponLoaded " + player.IsWeaponLoaded() +
        ", crossbow requires reload " + crossbow.m_shared.m_attack.m_requiresReload +
        ", animator reload " + player.m_animator.GetBool("reload"));
}

// Sets the loaded flag as a finished reload would, then runs one fixed update, the point at which
// the tests expect a loaded crossbow's charge to be saved.
void ReloadAndTick() {
    player.m_weaponLoaded = true;
    player.CustomFixedUpdate(0.02f);
}

player.EquipItem(crossbow);
Show("equip crossbow");
ReloadAndTick();
Show("reload, one fixed update");
player.EquipItem(sword);
Show("switch to sword");
player.EquipItem(crossbow);
Show("back to crossbow (charge kept)");
Console.WriteLine("attack: " + player.StartAttack(null, false));
Show("after attack (charge spent)");
ReloadAndTick();
player.EquipItem(sword);
// Logout comes after the switch to the sword, so the charge saved during the tick is dropped and
// the crossbow shows as unloaded when it is equipped again.
Game.Logout();
Show("reload, tick, switch to sword, logout");
player.EquipItem(crossbow);
Show("back to crossbow (charge gone)");
