/*
 * Declares one in-place edit on a list of parsed variables.
 */
using System.Collections.Generic;

using DalrotroCore.Code.Types;

namespace cstub
{
    public interface IStubHelper
    {
        void TransposeEmptyArrayVariables(List<Variable> list);
    }
}
