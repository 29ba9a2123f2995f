// Stand-in for the host game's own classes (its main assembly), which no registry serves: only the
// members that the plug-in calls and that the host needs to drive them. The game itself is not rebuilt.
using UnityEngine;

public class Character {
    public Animator m_animator = new Animator();

    // The per-tick update that the host calls.
    public void CustomFixedUpdate(float fixedDeltaTime) {
    }
}

public class Humanoid : Character {
    // Set by the host when a reload finishes.
    public bool m_weaponLoaded;
    private ItemDrop.ItemData m_rightItem;

    public ItemDrop.ItemData GetCurrentWeapon() {
        return m_rightItem;
    }

    // Puts the item in hand unloaded.
    public bool EquipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true) {
        if (item == null) return false;
        m_rightItem = item;
        m_weaponLoaded = false;
        m_animator.SetBool("reload", false);
        return true;
    }

    public bool IsWeaponLoaded() {
        return m_weaponLoaded;
    }

    public bool StartAttack(Character target, bool secondaryAttack) {
        ItemDrop.ItemData weapon = GetCurrentWeapon();
        if (weapon == null || (weapon.m_shared.m_attack.m_requiresReload && !IsWeaponLoaded())) return false;
        m_weaponLoaded = false;
        return true;
    }
}

public class Player : Humanoid {
    public static Player m_localPlayer;
}

public class ItemDrop {
    public class ItemData {
        public SharedData m_shared = new SharedData();
        public GameObject m_dropPrefab;

        public class SharedData {
            public string m_name = "";
            public Skills.SkillType m_skillType;
            public Attack m_attack = new Attack();
        }
    }
}

public class Attack {
    public bool m_requiresReload;
}

public class Skills {
    public enum SkillType {
        Swords,
        Bows,
        Crossbows
    }
}

public class Game {
    public static void Logout() {
    }
}
