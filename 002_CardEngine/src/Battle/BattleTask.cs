/*
 * Wraps one turn phase's async work: Start sets the running flag and fires Task without awaiting
 * it, and Run clears the flag whenever Task ends.
 */
using System.Threading;
using Cysharp.Threading.Tasks;

namespace Battle
{
    /// <summary>
    /// The work of one phase of the turn: the battle manager starts it and waits while it runs.
    /// </summary>
    public abstract class BattleTask
    {
        private bool running;

        protected BattleTask(TurnPhase turnPhase, BattleManager battleManager)
        {
            TurnPhase = turnPhase;
            BattleManager = battleManager;
        }

        public TurnPhase TurnPhase { get; }

        protected BattleManager BattleManager { get; }

        protected abstract UniTask Task(CancellationToken cancellationToken);

        public void Start(CancellationToken cancellationToken)
        {
            // Set before Run, because a Task that finishes synchronously clears the flag inside
            // Run, and setting it afterwards would leave it true.
            running = true;
            Run(cancellationToken).Forget();
        }

        /// <summary>
        /// Virtual so a phase can report running by its own rule.
        /// </summary>
        public virtual bool IsRunning()
        {
            return running;
        }

        private async UniTask Run(CancellationToken cancellationToken)
        {
            try
            {
                await Task(cancellationToken);
            }
            finally
            {
                running = false;
            }
        }
    }
}
