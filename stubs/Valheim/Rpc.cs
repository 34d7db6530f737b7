// Stand-in for the game's routed calls, in process: ZPackage (values written and read in
// order) and ZRoutedRpc, which delivers a call registered by name to the addressed peer, with the
// sender's peer id, when the next frame runs while the game acts as that peer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class ZPackage
{
    private MemoryStream m_stream = new MemoryStream();
    private BinaryWriter m_writer;
    private BinaryReader m_reader;

    public ZPackage()
    {
        m_writer = new BinaryWriter(m_stream);
        m_reader = new BinaryReader(m_stream);
    }

    public ZPackage(byte[] data) : this()
    {
        m_writer.Write(data);
        m_stream.Position = 0;
    }

    public void Write(int data) => m_writer.Write(data);
    public void Write(uint data) => m_writer.Write(data);
    public void Write(long data) => m_writer.Write(data);
    public void Write(ulong data) => m_writer.Write(data);
    public void Write(float data) => m_writer.Write(data);
    public void Write(double data) => m_writer.Write(data);
    public void Write(bool data) => m_writer.Write(data);
    public void Write(string data) => m_writer.Write(data ?? "");
    public void Write(byte[] data) { m_writer.Write(data.Length); m_writer.Write(data); }
    public void Write(ZPackage pkg) => Write(pkg.GetArray());
    public void Write(ZDOID id) { m_writer.Write(id.UserID); m_writer.Write(id.ID); }
    public void Write(Vector3 v) { m_writer.Write(v.x); m_writer.Write(v.y); m_writer.Write(v.z); }

    public int ReadInt() => m_reader.ReadInt32();
    public uint ReadUInt() => m_reader.ReadUInt32();
    public long ReadLong() => m_reader.ReadInt64();
    public ulong ReadULong() => m_reader.ReadUInt64();
    public float ReadSingle() => m_reader.ReadSingle();
    public double ReadDouble() => m_reader.ReadDouble();
    public bool ReadBool() => m_reader.ReadBoolean();
    public string ReadString() => m_reader.ReadString();
    public byte[] ReadByteArray() => m_reader.ReadBytes(m_reader.ReadInt32());
    public ZPackage ReadPackage() => new ZPackage(ReadByteArray());
    public ZDOID ReadZDOID() => new ZDOID(m_reader.ReadInt64(), m_reader.ReadUInt32());
    public Vector3 ReadVector3() => new Vector3(m_reader.ReadSingle(), m_reader.ReadSingle(), m_reader.ReadSingle());

    public byte[] GetArray() => m_stream.ToArray();

    /// <summary>Writes a value of one of the types a routed call carries.</summary>
    internal void WriteObject(object value)
    {
        switch (value)
        {
            case int v: Write(v); break;
            case uint v: Write(v); break;
            case long v: Write(v); break;
            case ulong v: Write(v); break;
            case float v: Write(v); break;
            case double v: Write(v); break;
            case bool v: Write(v); break;
            case string v: Write(v); break;
            case byte[] v: Write(v); break;
            case ZPackage v: Write(v); break;
            case ZDOID v: Write(v); break;
            case Vector3 v: Write(v); break;
            default: throw new ArgumentException("A routed call can't carry a " + value?.GetType().Name);
        }
    }

    internal object ReadObject(Type type)
    {
        if (type == typeof(int)) return ReadInt();
        if (type == typeof(uint)) return ReadUInt();
        if (type == typeof(long)) return ReadLong();
        if (type == typeof(ulong)) return ReadULong();
        if (type == typeof(float)) return ReadSingle();
        if (type == typeof(double)) return ReadDouble();
        if (type == typeof(bool)) return ReadBool();
        if (type == typeof(string)) return ReadString();
        if (type == typeof(byte[])) return ReadByteArray();
        if (type == typeof(ZPackage)) return ReadPackage();
        if (type == typeof(ZDOID)) return ReadZDOID();
        if (type == typeof(Vector3)) return ReadVector3();
        throw new ArgumentException("A routed call can't carry a " + type.Name);
    }
}

public class ZRoutedRpc
{
    public const long Everybody = 0;
    public static ZRoutedRpc instance;

    private readonly Dictionary<int, (Type[] Types, Delegate Handler)> m_functions = new Dictionary<int, (Type[], Delegate)>();

    private sealed class RoutedCall
    {
        public long m_senderPeerID;
        public HashSet<long> m_recipients;
        public int m_methodHash;
        public byte[] m_parameters;
    }

    /// <summary>Calls not yet delivered: each waits for a frame run while the game acts as its recipient.</summary>
    private static readonly List<RoutedCall> s_pending = new List<RoutedCall>();

    /// <summary>
    /// The server flag is ignored: no call crosses a network, and one static queue serves whichever
    /// peer ZNet.GetUID reports when a frame runs.
    /// </summary>
    public ZRoutedRpc(bool server)
    {
        instance = this;
        Frames.BeforeUpdate -= DeliverPending;
        Frames.BeforeUpdate += DeliverPending;
    }

    public void Register<T>(string name, Action<long, T> f) => Add(name, f, new[] { typeof(T) });
    public void Register<T, U>(string name, Action<long, T, U> f) => Add(name, f, new[] { typeof(T), typeof(U) });
    public void Register<T, U, V>(string name, Action<long, T, U, V> f) => Add(name, f, new[] { typeof(T), typeof(U), typeof(V) });

    private void Add(string name, Delegate handler, Type[] types) => m_functions[name.GetStableHashCode()] = (types, handler);

    public void InvokeRoutedRPC(long targetPeerID, string methodName, params object[] parameters)
    {
        var package = new ZPackage();
        foreach (object parameter in parameters) package.WriteObject(parameter);
        var recipients = targetPeerID == Everybody ? new HashSet<long>(ZNet.GetPeerIDs()) : new HashSet<long> { targetPeerID };
        s_pending.Add(new RoutedCall { m_senderPeerID = ZNet.GetUID(), m_recipients = recipients, m_methodHash = methodName.GetStableHashCode(), m_parameters = package.GetArray() });
    }

    private static void DeliverPending()
    {
        if (instance == null) return;
        long self = ZNet.GetUID();
        foreach (RoutedCall call in s_pending.ToList())
        {
            if (!call.m_recipients.Remove(self)) continue;
            if (call.m_recipients.Count == 0) s_pending.Remove(call);
            if (!instance.m_functions.TryGetValue(call.m_methodHash, out var function)) continue;
            var package = new ZPackage(call.m_parameters);
            object[] args = new object[] { call.m_senderPeerID }.Concat(function.Types.Select(package.ReadObject)).ToArray();
            try { function.Handler.DynamicInvoke(args); }
            catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }

    /// <summary>Stand-in only: a peer that has left gets none of the calls not yet delivered.</summary>
    internal static void Forget(long peer)
    {
        foreach (RoutedCall call in s_pending) call.m_recipients.Remove(peer);
        s_pending.RemoveAll(call => call.m_recipients.Count == 0);
    }

    /// <summary>Stand-in only: forgets every call not yet delivered.</summary>
    public static void ClearPending() => s_pending.Clear();
}
