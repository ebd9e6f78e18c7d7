/*
 * Three date range filter modes, implicitly numbered 0, 1 and 2.
 */
namespace Vallerio.DataSlave.TableFunctions.Validate.ValidateFunctions
{
    public enum DateRangeFilters
    {
        DateAndTime,
        DateOnly,
        TimeOnly
    }
}
