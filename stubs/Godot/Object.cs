// Stand-in for Godot 3's C# API (not the engine): Object with signals by name, Call, CallDeferred,
// Set/Get, instance ids and ToSignal, found by reflection as the engine would call a script.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Godot
{
    public class Object : IDisposable
    {
        private static long _lastId;
        private static readonly ConcurrentDictionary<ulong, WeakReference<Object>> Instances =
            new ConcurrentDictionary<ulong, WeakReference<Object>>();

        private readonly ulong _instanceId;
        private readonly Dictionary<string, List<Connection>> _signals = new Dictionary<string, List<Connection>>();
        private readonly Dictionary<string, object> _extraProperties = new Dictionary<string, object>();
        internal bool Freed;

        private class Connection
        {
            public Object Target;
            public string Method;
            public object[] Binds;
            public Action<object[]> Callback;
        }

        public Object()
        {
            _instanceId = (ulong) System.Threading.Interlocked.Increment(ref _lastId);
            Instances[_instanceId] = new WeakReference<Object>(this);
        }

        public ulong GetInstanceId() => _instanceId;

        internal static Object FromId(ulong id) =>
            Instances.TryGetValue(id, out var reference) && reference.TryGetTarget(out var o) && !o.Freed ? o : null;

        internal void Unregister()
        {
            Freed = true;
            Instances.TryRemove(_instanceId, out _);
        }

        public static bool IsInstanceValid(Object instance) => instance != null && !instance.Freed;

        /// <summary>
        /// Does nothing here, whereas in Godot Dispose releases the wrapper's hold on the engine
        /// object, and for a Reference also its reference.
        /// </summary>
        public void Dispose()
        {
        }

        public virtual void _Notification(int what)
        {
        }

        public void Notification(int what) => Guard(() => _Notification(what));

        // ---- signals ----

        public Error Connect(string signal, Object target, string method, Collections.Array binds = null,
            uint flags = 0)
        {
            lock (_signals)
            {
                // Any signal name is accepted and gets a list on first use, whereas Godot refuses
                // to connect a signal that the object does not declare.
                if (!_signals.TryGetValue(signal, out var list)) _signals[signal] = list = new List<Connection>();
                if (list.Exists(c => c.Target == target && c.Method == method))
                {
                    GD.PrintErr($"Signal '{signal}' is already connected to given method '{method}' in that object.");
                    return Error.InvalidParameter;
                }

                // The flags argument is ignored. A deferred or one-shot connection is therefore
                // called at once on each emission and stays connected, unlike Godot, which honours
                // the deferred and one-shot flags.
                list.Add(new Connection {Target = target, Method = method, Binds = binds?.ToArray() ?? new object[0]});
            }

            return Error.Ok;
        }

        internal void ConnectOnce(string signal, Action<object[]> callback)
        {
            lock (_signals)
            {
                if (!_signals.TryGetValue(signal, out var list)) _signals[signal] = list = new List<Connection>();
                list.Add(new Connection {Callback = callback});
            }
        }

        public void Disconnect(string signal, Object target, string method)
        {
            lock (_signals)
            {
                if (_signals.TryGetValue(signal, out var list) &&
                    list.RemoveAll(c => c.Target == target && c.Method == method) > 0) return;
            }

            GD.PrintErr($"Disconnecting nonexistent signal '{signal}', slot: {method}.");
        }

        public bool IsConnected(string signal, Object target, string method)
        {
            lock (_signals)
                return _signals.TryGetValue(signal, out var list) &&
                       list.Exists(c => c.Target == target && c.Method == method);
        }

        internal bool HasConnections(string signal)
        {
            lock (_signals) return _signals.TryGetValue(signal, out var list) && list.Count > 0;
        }

        public void EmitSignal(string signal, params object[] args)
        {
            Connection[] connections;
            lock (_signals)
            {
                if (!_signals.TryGetValue(signal, out var list)) return;
                connections = list.ToArray();
                list.RemoveAll(c => c.Callback != null);
            }

            foreach (var c in connections)
            {
                if (c.Callback != null)
                {
                    Guard(() => c.Callback(args));
                    continue;
                }

                // A target freed during the emission is skipped, as in Godot.
                if (!IsInstanceValid(c.Target)) continue;
                c.Target.Call(c.Method, args.Concat(c.Binds).ToArray());
            }
        }

        public SignalAwaiter ToSignal(Object source, string signal) => new SignalAwaiter(source, signal);

        // ---- calls ----

        public object Call(string method, params object[] args)
        {
            var m = FindMethod(GetType(), method, args.Length);
            if (m == null)
            {
                GD.PrintErr($"Invalid call. Nonexistent function '{method}' in {GetType().Name}.");
                return null;
            }

            object result = null;
            Guard(() => result = m.Invoke(this, ConvertArgs(m.GetParameters(), args)));
            return result;
        }

        public void CallDeferred(string method, params object[] args) => MessageQueue.Push(this, () => Call(method, args));

        public bool HasMethod(string method) => FindMethod(GetType(), method, -1) != null;

        public void Set(string property, object value)
        {
            switch (FindMember(property))
            {
                case PropertyInfo p:
                    p.SetValue(this, ConvertArg(value, p.PropertyType));
                    break;
                case FieldInfo f:
                    f.SetValue(this, ConvertArg(value, f.FieldType));
                    break;
                default:
                    // A name with no matching field or property is stored in a private dictionary.
                    // Godot's Set leaves an unknown property unset instead.
                    _extraProperties[property] = value;
                    break;
            }
        }

        private MemberInfo FindMember(string name)
        {
            foreach (var candidate in new[] {name, PascalCase(name)})
                for (var t = GetType(); t != null; t = t.BaseType)
                {
                    var member = t.GetMember(candidate,
                            MemberTypes.Field | MemberTypes.Property,
                            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault();
                    if (member != null) return member;
                }

            return null;
        }

        /// <summary>
        /// Engine methods are named in snake_case ("set_max"); the C# API has them in PascalCase.
        /// </summary>
        private static string PascalCase(string name) =>
            string.Concat(name.Split('_').Where(s => s.Length > 0).Select(s => char.ToUpperInvariant(s[0]) + s.Substring(1)));

        private static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            // A name not found as given is also tried in PascalCase, so a call to "on_pressed"
            // reaches a script method OnPressed. Godot binds script methods only by their exact C#
            // name.
            foreach (var candidate in new[] {name, PascalCase(name)})
                for (var t = type; t != null; t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                   BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != candidate) continue;
                        var ps = m.GetParameters();
                        if (argCount < 0 || argCount <= ps.Length && ps.Skip(argCount).All(p => p.IsOptional)) return m;
                    }

            return null;
        }

        private static object[] ConvertArgs(ParameterInfo[] parameters, object[] args) =>
            parameters.Select((p, i) => i < args.Length ? ConvertArg(args[i], p.ParameterType) : p.DefaultValue)
                .ToArray();

        private static object ConvertArg(object value, Type type)
        {
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(value));
            return value is IConvertible ? Convert.ChangeType(value, type) : value;
        }

        /// <summary>
        /// The engine catches what a script throws in a call it made, prints it, and goes on.
        /// </summary>
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                GD.PrintErr((e is TargetInvocationException t ? t.InnerException : e)?.ToString());
            }
        }
    }

    public class Reference : Object
    {
    }

    public class SignalAwaiter : INotifyCompletion
    {
        private bool _completed;
        private object[] _result;
        private Action _continuation;

        public SignalAwaiter(Object source, string signal)
        {
            source.ConnectOnce(signal, args =>
            {
                _completed = true;
                _result = args;
                _continuation?.Invoke();
            });
        }

        public SignalAwaiter GetAwaiter() => this;
        public bool IsCompleted => _completed;
        public object[] GetResult() => _result;
        public void OnCompleted(Action continuation) => _continuation = continuation;
    }

    /// <summary>
    /// Deferred calls and work finished on other threads, run on the main thread by the frame step.
    /// </summary>
    internal static class MessageQueue
    {
        private static readonly ConcurrentQueue<(Object target, Action action)> Queue =
            new ConcurrentQueue<(Object, Action)>();

        public static bool IsEmpty => Queue.IsEmpty;

        public static void Push(Object target, Action action) => Queue.Enqueue((target, action));

        public static void Clear() => Queue.Clear();

        public static void Flush()
        {
            while (Queue.TryDequeue(out var message))
                if (message.target == null || Object.IsInstanceValid(message.target))
                    Object.Guard(message.action);
        }
    }
}
