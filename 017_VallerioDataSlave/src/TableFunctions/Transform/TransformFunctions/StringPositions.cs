using System.Windows.Forms;

using Vallerio.Core;
using Vallerio.DataSlave;
using Vallerio.DataSlave.TableFunctions.FunctionData;
using Vallerio.DataSlave.TableFunctions.Transform;
using Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.Abbreviate;
using Vallerio.DataSlave.Utils;

namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions
{
    /// <summary>
    /// Says whether a substring position is a fixed offset or found by delimiters; no members carry
    /// explicit values, so inserting one renumbers any stored value.
    /// </summary>
    public enum StringPositions
    {
        Fixed,
        Delimited
    }
}
