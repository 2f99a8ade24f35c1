/*
 * Declares an empty class with only a parameterless constructor.
 */
using 语文学习助手.Models;

namespace 语文学习助手.Services
{
    public class MockLocalFunctions
    {
        public MockLocalFunctions()
        {

        }
    }
}
