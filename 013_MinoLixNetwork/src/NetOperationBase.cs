using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using MinoLix.Core.IO;
using MinoLix.Core;

namespace MinoLix.Network
{
    /// <summary>
    /// The callback receives the operation that just finished.
    /// </summary>
    public delegate void OnEndAsyncOperation(NetOperationBase inst);
}
