using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ObvoLin.UpdateManager
{
    public static class ExecutionOrderutils
    {
        /// <summary>
        /// Order of a component's class from its ExecutionOrder attribute, 0 without one.
        /// </summary>
        private static int GetExecutionOrder(Component c)
        {
            ExecutionOrderAttribute a = c.GetType().GetCustomAttribute<ExecutionOrderAttribute>(true);
            return a != null ? a.order : 0;
        }

        /// <summary>
        /// Sorts by ExecutionOrder, lowest first. The sort is stable, so components with the same
        /// order keep the order they were found in.
        /// </summary>
        public static void SortExecution(ref List<Component> comps)
        {
            comps = comps.OrderBy(GetExecutionOrder).ToList();
        }
    }
}
