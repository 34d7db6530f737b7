/*
 * Turns items entering the local player's inventory into Gather quest progress, using a Harmony
 * prefix and postfix on Inventory.AddItem(ItemData). The prefix totals that item's prefab across
 * all stacks before the add and passes the total to the postfix through __state. After a
 * successful add, the postfix totals the prefab again and reports only a positive difference.
 * Because the inventory total is measured rather than item.m_stack, only the amount that actually
 * landed counts. Adds to any inventory other than the local player's are ignored.
 */
using System;
using HarmonyLib;

namespace WelveNor.TownQuests
{
    [HarmonyPatch(
        typeof(Inventory),
        nameof(Inventory.AddItem),
        new[] { typeof(ItemDrop.ItemData) }
    )]
    public static class TownQuestGatherPatch
    {
        // Carries data from Prefix to Postfix for a single AddItem call. Track stays false unless
        // every check passes, and in that case the postfix does nothing.
        private sealed class AddItemState
        {
            public bool Track;
            public int BeforeAmount;
            public string PrefabName = "";
        }

        /// <summary>
        /// Capture the local player's inventory amount before an item is added.
        /// </summary>
        private static void Prefix(
            Inventory __instance,
            ItemDrop.ItemData item,
            out AddItemState __state
        )
        {
            // __state is an out parameter, so it is assigned before any early return; every early
            // return leaves Track false.
            __state = new AddItemState();

            if (__instance == null || item == null)
                return;

            Player player = Player.m_localPlayer;

            if (player == null)
                return;

            Inventory playerInventory = player.GetInventory();

            // A reference comparison, so containers and other characters' inventories never report
            // progress, even when they hold the same prefab.
            if (playerInventory == null || !object.ReferenceEquals(__instance, playerInventory))
                return;

            string prefabName = GetItemPrefabName(item);

            if (string.IsNullOrWhiteSpace(prefabName))
                return;

            __state.Track = true;
            __state.PrefabName = prefabName;
            // The total covers all stacks. For example, Flint stacks of 4 and 3 give a
            // BeforeAmount of 7.
            __state.BeforeAmount = CountPrefab(__instance, prefabName);
        }

        /// <summary>
        /// Measure the actual amount added to the local player's inventory.
        /// This properly handles stackable resources and repeated gathering.
        /// </summary>
        private static void Postfix(
            Inventory __instance,
            ItemDrop.ItemData item,
            bool __result,
            AddItemState __state
        )
        {
            if (__state == null || !__state.Track)
                return;

            if (__instance == null)
                return;

            if (!__result)
                return;

            int afterAmount = CountPrefab(__instance, __state.PrefabName);

            // For example, 7 Flint before and 17 after gives a gain of 10, even if the added
            // item's own stack was larger and only part of it fit.
            int gainedAmount = afterAmount - __state.BeforeAmount;

            // A zero or negative difference is dropped, so no negative progress is ever sent.
            if (gainedAmount <= 0)
                return;

            TownQuestPlayerManager.AddProgress(
                TownQuestType.Gather,
                __state.PrefabName,
                gainedAmount
            );

            if (TownQuestBoardUI.IsOpen)
            {
                TownQuestBoardUI.Refresh();
            }
        }

        private static int CountPrefab(
            Inventory inventory,
            string prefabName
        )
        {
            if (inventory == null || string.IsNullOrWhiteSpace(prefabName))
            {
                return 0;
            }

            int amount = 0;

            foreach (ItemDrop.ItemData item in inventory.GetAllItems())
            {
                if (item == null)
                    continue;

                string itemPrefabName = GetItemPrefabName(item);

                // Names are compared case-insensitively. m_stack is clamped at zero below, so an
                // odd negative stack cannot lower the total.
                if (!string.Equals(
                    itemPrefabName,
                    prefabName,
                    StringComparison.OrdinalIgnoreCase
                ))
                {
                    continue;
                }

                amount += Math.Max(
                    0,
                    item.m_stack
                );
            }

            return amount;
        }

        // Takes the name of the item's drop prefab, removes a trailing "(Clone)" with a
        // case-sensitive match, then trims it. For example, "Flint(Clone)" becomes "Flint". An
        // item with no drop prefab yields "" and is never tracked.
        private static string GetItemPrefabName(ItemDrop.ItemData item)
        {
            if (item == null)
                return "";

            if (item.m_dropPrefab == null)
                return "";

            string prefabName = item.m_dropPrefab.name;

            if (string.IsNullOrWhiteSpace(prefabName))
                return "";

            if (prefabName.EndsWith(
                "(Clone)",
                StringComparison.Ordinal
            ))
            {
                prefabName = prefabName.Substring(
                    0,
                    prefabName.Length - "(Clone)".Length
                );
            }

            return prefabName.Trim();
        }
    }
}
