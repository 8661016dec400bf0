/*
 * Serves as the base for typed resource groups that share one address prefix. GetResourcePath and
 * the / operator join the prefix and a name by plain concatenation, so prefix "Audio/" with
 * "Click" gives "Audio/Click". Each subclass supplies Load.
 */
using System.Threading.Tasks;
using UnityEngine;
namespace alviRa.Unity.ResourceManagement
{

    public abstract class RuntimeResources<T>
    {

        public string addressPrefix { get; private set; }

        public RuntimeResources( string addressPrefix) { this.addressPrefix = addressPrefix; }

        public virtual string GetResourcePath( string name) { return addressPrefix + name; }

        public abstract Task<T> Load( string name);

        public override string ToString() { return addressPrefix; }

        public static string operator /( RuntimeResources<T> self, string str) { return self.GetResourcePath(str); }

    }

}
