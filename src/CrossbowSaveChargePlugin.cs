/*
 * Keeps crossbow-type weapons of the local player loaded across unequip and re-equip. A per-frame
 * postfix records the hash code of each loaded weapon in a shared set. The equip postfix reads
 * that set to turn off the reload requirement and set the animator's reload flag. The loaded-check
 * postfix reports saved weapons as loaded, and a successful attack restores the requirement and
 * drops the entry. Logout clears the set, and every patch ignores characters other than the local
 * player.
 */
using BepInEx;
using HarmonyLib;
using System.Collections.Generic;
using UnityEngine;

namespace CrossbowSaveCharge {
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class CrossbowSaveChargePlugin : BaseUnityPlugin {
        public const string PluginGUID = "com.author.crossbowsavecharge";
        public const string PluginName = "CrossbowSaveCharge";
        public const string PluginVersion = "1.0.0";

        /// <summary>
        /// Harmony instance whose id is the plugin GUID; PatchAll in Awake applies every nested
        /// patch class through it.
        /// </summary>
        private readonly Harmony harmony = new Harmony(PluginGUID);

        /// <summary>
        /// Hash codes of weapons seen loaded, static so all patch classes share it; entries are
        /// added each frame while loaded, with duplicates ignored by the set, and removed only by a
        /// successful attack or a logout.
        /// </summary>
        private static readonly HashSet<int> SavedLoadedItems = new HashSet<int>();
        /// <summary>
        /// Accessor to the character's private m_animator field, built once so the equip patch
        /// skips a field lookup on each call.
        /// </summary>
        private static readonly AccessTools.FieldRef<Character, Animator> CharacterAnimatorRef =
            AccessTools.FieldRefAccess<Character, Animator>("m_animator");

        private void Awake() {
            harmony.PatchAll();
            Logger.LogInfo(PluginName + " " + PluginVersion + " успешно загружен!");
        }

        [HarmonyPatch(typeof(Character), "CustomFixedUpdate")]
        internal static class Character_CustomFixedUpdate_Patch {
            /// <summary>
            /// While the held crossbow-type weapon reports loaded, it is added to the set; since
            /// the IsWeaponLoaded patch also answers true for saved weapons, a saved entry keeps
            /// being re-added until the attack patch removes it.
            /// </summary>
            private static void Postfix(Character __instance) {
                if (!(__instance is Player player)) return;
                if (player != Player.m_localPlayer) return;

                ItemDrop.ItemData currentWeapon = player.GetCurrentWeapon();
                if (currentWeapon == null || !IsCrossbowOrGrapple(currentWeapon)) return;

                if (player.IsWeaponLoaded()) {
                    SavedLoadedItems.Add(currentWeapon.GetHashCode());
                }
            }
        }

        [HarmonyPatch(typeof(Humanoid), "EquipItem")]
        internal static class Humanoid_EquipItem_Patch {
            private static void Postfix(Humanoid __instance, ItemDrop.ItemData item, bool __result) {
                // Only a successful equip is handled, so a failed one leaves the shared attack
                // data untouched.
                if (!__result) return;
                if (!(__instance is Player player)) return;
                if (player != Player.m_localPlayer) return;
                if (item == null || !IsCrossbowOrGrapple(item)) return;

                int itemId = item.GetHashCode();
                if (SavedLoadedItems.Contains(itemId)) {
                    // This turns off the reload requirement on the weapon's shared attack data. A
                    // successful attack, or equipping an unsaved weapon of that type, turns it back on.
                    item.m_shared.m_attack.m_requiresReload = false;

                    // The animator's reload bool is set to true only when the field holds an
                    // animator; a null leaves the animation state alone.
                    Animator anim = CharacterAnimatorRef(player);
                    if (anim != null) {
                        anim.SetBool("reload", true);
                    }
                } else {
                    // Unsaved weapons get the requirement back, because an earlier saved item of
                    // the same type may have cleared the shared flag.
                    item.m_shared.m_attack.m_requiresReload = true;
                }
            }
        }

        [HarmonyPatch(typeof(Humanoid), "IsWeaponLoaded")]
        internal static class Humanoid_IsWeaponLoaded_Patch {
            /// <summary>
            /// This only ever raises the result to true; a false from the game stays false unless
            /// the held weapon is in the saved set.
            /// </summary>
            private static void Postfix(Humanoid __instance, ref bool __result) {
                if (!(__instance is Player player)) return;
                if (player != Player.m_localPlayer) return;

                ItemDrop.ItemData currentWeapon = player.GetCurrentWeapon();
                if (currentWeapon != null && IsCrossbowOrGrapple(currentWeapon)) {
                    if (SavedLoadedItems.Contains(currentWeapon.GetHashCode())) {
                        __result = true;
                    }
                }
            }
        }

        [HarmonyPatch(typeof(Humanoid), "StartAttack")]
        internal static class Humanoid_StartAttack_Patch {
            private static void Postfix(Humanoid __instance, bool __result) {
                // A failed attack start leaves the saved entry in place, so the charge is kept.
                if (!__result) return;
                if (!(__instance is Player player)) return;
                if (player != Player.m_localPlayer) return;

                ItemDrop.ItemData currentWeapon = player.GetCurrentWeapon();
                if (currentWeapon == null || !IsCrossbowOrGrapple(currentWeapon)) return;

                int itemId = currentWeapon.GetHashCode();
                // Restoring the flag and forgetting the weapon makes the next shot need a normal
                // reload.
                if (SavedLoadedItems.Contains(itemId)) {
                    currentWeapon.m_shared.m_attack.m_requiresReload = true;
                    SavedLoadedItems.Remove(itemId);
                }
            }
        }

        [HarmonyPatch(typeof(Game), "Logout")]
        internal static class Game_Logout_Patch {
            private static void Postfix() {
                // Clearing on logout keeps hash codes from one session out of the next.
                SavedLoadedItems.Clear();
            }
        }

        /// <summary>
        /// A Crossbows-skill item matches outright; otherwise the lowercased drop prefab name or
        /// item name must contain one of five substrings, so a prefab named "IronHook" with another
        /// skill matches through "hook". A null item or null shared data gives false, and a missing
        /// drop prefab counts as an empty name.
        /// </summary>
        public static bool IsCrossbowOrGrapple(ItemDrop.ItemData item) {
            if (item == null || item.m_shared == null) return false;

            Skills.SkillType skillType = item.m_shared.m_skillType;
            // Crossbows match by skill alone, before any name check.
            if (skillType == Skills.SkillType.Crossbows) {
                return true;
            }

            string prefabName = item.m_dropPrefab != null ? item.m_dropPrefab.name.ToLower() : "";
            string itemName = item.m_shared.m_name.ToLower();

            return prefabName.Contains("crossbow") || prefabName.Contains("grapple") ||
                   prefabName.Contains("arbalest") || prefabName.Contains("ripper") || prefabName.Contains("hook") ||
                   itemName.Contains("crossbow") || itemName.Contains("grapple") ||
                   itemName.Contains("arbalest") || itemName.Contains("hook") || itemName.Contains("ripper");
        }
    }
}
