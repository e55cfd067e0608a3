/*
 * Builds a lookup from hashed service-and-method names to Service entries that pair a method with
 * its target object; Regist fills it by reflection, and GetService reads it afterward.
 */
using System.Collections.Generic;
using System.Reflection;
using GALNONIX.Rpc.Serialize;
using GALNONIX.Rpc.Util;

namespace GALNONIX.Rpc.Tcp
{
	public class ServiceDispatcher
	{
        //service dic
        private Dictionary<int, Service> serviceMethods = new Dictionary<int, Service>();

        public void Regist(object service)
        {
            RpcServiceAttribute[] arr_service = service.GetType().GetCustomAttributes(typeof(RpcServiceAttribute), true) as RpcServiceAttribute[];
            // Objects without exactly one RpcServiceAttribute, inherited ones included, are
            // ignored without error.
            if (arr_service != null && arr_service.Length == 1)
            {
                MethodInfo[] methods = service.GetType().GetMethods();
                foreach (MethodInfo m in methods)
                {
                    RpcMethodAttribute[] arr_method = m.GetCustomAttributes(typeof(RpcMethodAttribute), true) as RpcMethodAttribute[];
                    // Only public methods with exactly one RpcMethodAttribute and a non-empty name
                    // are registered.
                    if (arr_method != null && arr_method.Length == 1 && arr_method[0].Value.Length > 0)
                    {
                        // For example, service "Calc" and method "Add" give "Calc.Add", and its
                        // hash becomes the key.
                        var methodName = arr_service[0].Value + "." + arr_method[0].Value;
                        // Each service adds its methods; one registered again replaces its own entries.
                        this.serviceMethods[Utils.StringHashCode(methodName)] = new Service(m, service);
                    }
                }
            }
        }


        public Service GetService(int key)
		{
			// An unregistered key makes the Dictionary indexer throw KeyNotFoundException.
			return serviceMethods[key];
		}
	}
}
