// Stand-in for the game's networking, in process: ZNetView and its ZDO (the object's network
// record, owned by a peer), ZDOID, and ZNet with this game's peer id and world id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

public struct ZDOID : IEquatable<ZDOID>
{
    public long UserID;
    public uint ID;
    public ZDOID(long userID, uint id) { UserID = userID; ID = id; }
    public bool Equals(ZDOID other) => UserID == other.UserID && ID == other.ID;
    public override bool Equals(object obj) => obj is ZDOID other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(UserID, ID);
    public static bool operator ==(ZDOID a, ZDOID b) => a.Equals(b);
    public static bool operator !=(ZDOID a, ZDOID b) => !a.Equals(b);
    public override string ToString() => UserID + ":" + ID;
}

public class ZDO
{
    private static uint s_nextId = 1;
    public ZDOID m_uid;
    private readonly long m_owner;

    public ZDO(long owner)
    {
        m_owner = owner;
        m_uid = new ZDOID(owner, s_nextId++);
    }

    public long GetOwner() => m_owner;
}

public class ZNetView : MonoBehaviour
{
    private ZDO m_zdo;

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void Awake()
    {
        m_zdo = new ZDO(ZNet.GetUID());
    }

    public ZDO GetZDO() => m_zdo;
    public bool IsValid() => m_zdo != null;
}

public class ZNet : MonoBehaviour
{
    public static ZNet instance;
    /// <summary>Stand-in only: the peer id of this game; the host changes it to act as another peer.</summary>
    public static long m_localUid = 1;
    /// <summary>Stand-in only: the world's unique id, set by the host per run.</summary>
    public static long m_worldUid = 1;
    public bool m_isServer = true;

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual void Awake()
    {
        instance = this;
        new ZRoutedRpc(m_isServer);
    }

    protected virtual void OnDestroy()
    {
        if (instance != this) return;
        instance = null;
        ZRoutedRpc.instance = null;
        ZRoutedRpc.ClearPending();
    }

    /// <summary>Stand-in only: the peer ids of the game's other peers (players connected with this one).</summary>
    public static readonly List<long> m_peerIDs = new List<long>();

    public static long GetUID() => m_localUid;
    internal static IEnumerable<long> GetPeerIDs() => m_peerIDs.Append(m_localUid).Distinct();
    public long GetWorldUID() => m_worldUid;
    public bool IsServer() => m_isServer;

    /// <summary>The server's call when a client has joined: from now on it is one of the peers.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddPeer(long uid)
    {
        if (!m_peerIDs.Contains(uid)) m_peerIDs.Add(uid);
    }

    /// <summary>The game's call when it leaves the server it was connected to: it has no peers any more, and gets no more routed calls.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Shutdown()
    {
        m_peerIDs.Clear();
        ZRoutedRpc.Forget(m_localUid);
    }
}
