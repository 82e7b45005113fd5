/*
 * Base for machine states. Enter and exit hooks do nothing by default.
 */
namespace Core.FSM {
    public abstract class FSMState<T> {
        public virtual void OnEnter(T entity) {

        }

        public virtual void OnExit(T entity) {

        }

        public abstract void Execute(T entity);
    }
}
