/*
 * Declares SaveBatteryHelper as a public class with no members at all.
 */
using NorleDex.Expand;
using NorleDex.Models;

namespace NorleDex.Common
{
    public class SaveBatteryHelper
    {
    }
}
