/*
 * Renders a function as C declaration text; stubs pass false to get the head that a body follows.
 */
using DalrotroCore.Code.Types;

namespace DalrotroCore.Code
{
    public interface ICodeRenderer
    {
        string CreateFunctionDeclaration(Function function, bool isHeader = true);
    }
}
