/*
 * Declares a contract for types whose setup completes asynchronously through a returned Task.
 */
using System.Threading.Tasks;

namespace alviRa.Unity
{
    public interface AsyncInitialize
    {
        Task Initialize();
    }
}
