using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using Xunit;
using static Skills.SkillType;

namespace CrossbowSaveCharge.Tests {
    // The plug-in's saved state is static: all tests are in this one class, and each starts from a logout.
    public class PluginTests {
        /// <summary>
        /// The field is static so that the output captured once in the static constructor stays
        /// readable from every test instance.
        /// </summary>
        private static readonly StringWriter LoadLog = new StringWriter();
        private readonly Player player = Player.m_localPlayer = new Player();
        private readonly ItemDrop.ItemData crossbow = Item("Crossbow", Crossbows);
        private readonly ItemDrop.ItemData sword = Item("Sword", Swords);

        /// <summary>
        /// A static constructor runs once for the class, so the plug-in is added only once. The
        /// console is redirected only while it loads, so its load message lands in LoadLog.
        /// </summary>
        static PluginTests() {
            TextWriter console = Console.Out;
            Console.SetOut(LoadLog);
            new GameObject().AddComponent<CrossbowSaveChargePlugin>();
            Console.SetOut(console);
        }

        public PluginTests() {
            Game.Logout();
            // Item leaves m_requiresReload false, so the crossbow is made to need a reload here.
            crossbow.m_shared.m_attack.m_requiresReload = true;
        }

        private static ItemDrop.ItemData Item(string name, Skills.SkillType skill, string prefab = null) {
            ItemDrop.ItemData item = new ItemDrop.ItemData();
            item.m_shared.m_name = name;
            item.m_shared.m_skillType = skill;
            if (prefab != null) item.m_dropPrefab = new GameObject { name = prefab };
            return item;
        }

        // Holds the weapon for one fixed update, then switches to the sword and back.
        private bool KeptAfterSwitch(Player holder, ItemDrop.ItemData weapon, bool loaded) {
            holder.EquipItem(weapon);
            // The loaded flag is set after equipping, because EquipItem clears m_weaponLoaded.
            holder.m_weaponLoaded = loaded;
            // The tests expect the charge to be recorded during this update, before the swap to
            // the sword unloads the weapon.
            holder.CustomFixedUpdate(0.02f);
            holder.EquipItem(sword);
            holder.EquipItem(weapon);
            return holder.IsWeaponLoaded();
        }

        [Fact]
        public void AwakePatchesEveryMethodAndLogs() {
            Assert.Contains("CrossbowSaveCharge 1.0.0 успешно загружен!", LoadLog.ToString());
            // Exactly five patched methods are expected to list the plug-in's GUID among their
            // owners.
            Assert.Equal(5, Harmony.GetAllPatchedMethods()
                .Count(method => Harmony.GetPatchInfo(method).Owners.Contains(CrossbowSaveChargePlugin.PluginGUID)));
        }

        [Fact]
        public void EquipRestoresSavedCharge() {
            Assert.True(KeptAfterSwitch(player, crossbow, true));
            Assert.False(crossbow.m_shared.m_attack.m_requiresReload);
            Assert.True(player.m_animator.GetBool("reload"));
            // Another crossbow of the same type shares the attack data and is not loaded.
            player.EquipItem(new ItemDrop.ItemData { m_shared = crossbow.m_shared });
            Assert.False(player.StartAttack(null, false));
        }

        [Fact]
        public void AttackSpendsSavedCharge() {
            KeptAfterSwitch(player, crossbow, true);
            Assert.True(player.StartAttack(null, false));
            Assert.True(crossbow.m_shared.m_attack.m_requiresReload);
            Assert.False(player.IsWeaponLoaded());
        }

        [Fact]
        public void LogoutForgetsSavedCharges() {
            KeptAfterSwitch(player, crossbow, true);
            Game.Logout();
            Assert.False(KeptAfterSwitch(player, crossbow, false));
            Assert.True(crossbow.m_shared.m_attack.m_requiresReload);
        }

        [Fact]
        public void OnlyTheLocalPlayersLoadedCrossbowIsSaved() {
            // The charge is saved for a player other than the local one, so the local player's
            // later unloaded round trip must stay unloaded.
            KeptAfterSwitch(new Player(), crossbow, true);
            Assert.False(KeptAfterSwitch(player, crossbow, false));
            // An axe with the Swords skill is not a crossbow, so its charge is not kept even when
            // it is loaded.
            Assert.False(KeptAfterSwitch(player, Item("Axe", Swords), true));
        }

        [Fact]
        public void IsCrossbowOrGrappleBySkillThenPrefabThenName() {
            Assert.True(CrossbowSaveChargePlugin.IsCrossbowOrGrapple(Item("Thing", Crossbows)));
            Assert.False(CrossbowSaveChargePlugin.IsCrossbowOrGrapple(Item("Bow", Bows)));
            // When the skill is not Crossbows, a Grapple prefab or a name like $item_Arbalest
            // still counts, while the Sword item with its SwordIron prefab matches neither.
            Assert.True(CrossbowSaveChargePlugin.IsCrossbowOrGrapple(Item("Thing", Swords, "Grapple")));
            Assert.True(CrossbowSaveChargePlugin.IsCrossbowOrGrapple(Item("$item_Arbalest", Swords)));
            Assert.False(CrossbowSaveChargePlugin.IsCrossbowOrGrapple(Item("Sword", Swords, "SwordIron")));
            Assert.False(CrossbowSaveChargePlugin.IsCrossbowOrGrapple(null));
        }
    }
}
