/*
 * Declares StringPositions, a public enum with exactly two values, Fixed and Delimited.
 */
using System.Windows.Forms;

using Vallerio.DataSlave;
using Vallerio.DataSlave.TableFunctions.Transform;
using Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions.Abbreviate;

namespace Vallerio.DataSlave.TableFunctions.Transform.TransformFunctions
{
    public enum StringPositions
    {
        Fixed,
        Delimited
    }
}
