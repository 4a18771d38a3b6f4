using System.Collections.Generic;
using System.Linq;

namespace CalvaVan.UI
{
    public static class StackExtensions
    {
        //Pops while the result of the predicate is false until the Stack is empty
        public static T PopUntil<T>(this Stack<T> stack, System.Func<T, bool> predicate)
        {
            T page = default(T);

            while (stack.Any())
            {
                page = stack.Pop();
                if (predicate(page))
                    break;
            }

            return page;
        }
    }
}
