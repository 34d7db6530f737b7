// Stand-in for the game's damage: HitData (the damage and who dealt it) and the character's
// damage call and death.
using System.Runtime.CompilerServices;
using UnityEngine;

public class HitData
{
    public float m_damage;
    public ZDOID m_attacker;

    /// <summary>The character whose network object dealt the hit, if it is loaded.</summary>
    public Character GetAttacker() =>
        Character.s_characters.Find(c => c.m_nview != null && c.m_nview.IsValid() && c.m_nview.GetZDO().m_uid == m_attacker);
}

public partial class Character
{
    /// <summary>Takes the hit's damage; a character brought to zero health dies.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RPC_Damage(long sender, HitData hit)
    {
        if (m_health <= 0f) return;
        m_health -= hit.m_damage;
        if (m_health <= 0f) OnDeath();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void OnDeath() => Destroy(gameObject);
}
