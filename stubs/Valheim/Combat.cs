// Stand-in for the game's damage: HitData (the damage and who dealt it) and the character's
// damage call (taken by the character's owner) and death.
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

    /// <summary>
    /// The dead character leaves the world in the next frame run: Unity destroys an object only
    /// after the current update, so the code running on the death still sees it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void OnDeath() => Invoke(nameof(RemoveDead), 0f);

    private void RemoveDead() => Destroy(gameObject);

    /// <summary>
    /// Deals a hit: the peer that owns the character takes it in RPC_Damage, at once when that is
    /// this peer, else through a routed call that peer receives.
    /// </summary>
    public void Damage(HitData hit)
    {
        long owner = m_nview.GetZDO().GetOwner();
        if (owner == ZNet.GetUID())
        {
            RPC_Damage(owner, hit);
            return;
        }
        ZRoutedRpc.instance.Register<ZDOID, float, ZDOID>("RPC_Damage", RPC_RoutedDamage);
        ZRoutedRpc.instance.InvokeRoutedRPC(owner, "RPC_Damage", m_nview.GetZDO().m_uid, hit.m_damage, hit.m_attacker);
    }

    private static void RPC_RoutedDamage(long sender, ZDOID target, float damage, ZDOID attacker) =>
        s_characters.Find(c => c.m_nview != null && c.m_nview.IsValid() && c.m_nview.GetZDO().m_uid == target)
            ?.RPC_Damage(sender, new HitData { m_damage = damage, m_attacker = attacker });
}
