/*
 * Base class for the steps the engine runs. Subclasses parse their own XML settings and implement
 * Execute, while the base holds the id, condition, engine and progress state. EvaluateCondition
 * treats an empty or missing condition as true and otherwise defers to
 * Expression.EvaluateCondition.
 */
using System;
using System.Linq;
using System.Xml.XPath;

namespace Obrotro.Velbelia.Common
{
    /// <summary>
    /// All workflow items must inherit from this class.
    /// </summary>
    public abstract class WorkflowItem
    {
        private readonly IVelbeliaEngine engine;

        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Id { get; set; }
        public string Condition { get; set; }

        public IVelbeliaEngine Engine
        {
            get { return engine; }
        }

        public VelbeliaExtension ParentExtension { get; set; }

        public long TotalTicks { get; protected set; }

        public long CurrentTick { get; protected set; }

        /// <summary>
        /// Leaves the engine and Counter null and the tick values at 0, unlike the engine
        /// constructor.
        /// </summary>
        protected WorkflowItem() { }

        protected WorkflowItem(IVelbeliaEngine engine)
        {
            this.engine = engine;
            // An item starts at 0 of 1 tick, while its counter separately starts at 0 of 100.
            TotalTicks = 1;
            CurrentTick = 0;
            Counter = new ProgressCounter();
            Counter.ProgressItem = this;
        }

        public virtual bool EvaluateCondition()
        {
            bool returnValue = true;
            if (!String.IsNullOrEmpty(Condition))
            {
                returnValue = Expression.EvaluateCondition(Condition);
            }
            return (returnValue);
        }
        public ProgressCounter Counter { get; private set; }
        public abstract ExecutionResult Execute();
        public abstract void ParseConfiguration(XPathNavigator navigator);
    };
}
