// Stand-in for two game classes that Registration/Item.cs names in `using static` lines only:
// the offering bowl (boss altar) and the item sets; no member of them is used.
using UnityEngine;

public class OfferingBowl : MonoBehaviour
{
}

public class ItemSets : MonoBehaviour
{
}
