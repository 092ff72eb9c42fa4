// Part of the CoDIA stand-in: the transparent proxy the host puts between modules, so that a call from one module
// to another's server or client is queued on the CoDIA thread and runs in order, as between real CoDIA modules.
using global::System;
using global::System.Runtime.Remoting;
using global::System.Runtime.Remoting.Messaging;
using global::System.Runtime.Remoting.Proxies;
using CoDIA.Infrastructure.AsynchronousExecution;

namespace CoDIA.Runtime
{
    public class ServiceProxy : RealProxy, IRemotingTypeInfo
    {
        private readonly object target;

        private ServiceProxy(object target) : base(typeof(CoDIA.Services.AbstractService.IAbstractServer)) { this.target = target; }

        /// <summary>The proxy of a server or client object; null and proxies stay as they are.</summary>
        public static object Wrap(object target)
        {
            if (target == null || RemotingServices.IsTransparentProxy(target)) return target;
            return new ServiceProxy(target).GetTransparentProxy();
        }

        /// <summary>The object behind a proxy.</summary>
        public static object Unwrap(object value)
        {
            var proxy = value != null && RemotingServices.IsTransparentProxy(value) ? RemotingServices.GetRealProxy(value) as ServiceProxy : null;
            return proxy != null ? proxy.target : value;
        }

        public string TypeName { get { return target.GetType().FullName; } set { } }

        public bool CanCastTo(Type fromType, object o) { return fromType.IsInstanceOfType(target); }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            object[] args = call.Args;
            if (call.MethodBase.DeclaringType == typeof(object))
            {
                args = Array.ConvertAll(args, Unwrap);
                return new ReturnMessage(call.MethodBase.Invoke(target, args), null, 0, call.LogicalCallContext, call);
            }
            var method = (global::System.Reflection.MethodInfo)call.MethodBase;
            if (method.ReturnType == typeof(void))
            {
                CoDIAThread.Post(() => method.Invoke(target, args));
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
            object result = null;
            CoDIAThread.Invoke(() => result = method.Invoke(target, args));
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }
}
