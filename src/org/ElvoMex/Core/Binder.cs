/*
 * MonoBehaviour base that queues actions for Unity lifecycle callbacks and runs them at Awake,
 * Start, OnEnable, OnDisable and OnDestroy. Every instance uses the shared model. Start calls
 * BindOnStart first, so subclasses can register there, and then runs the queued start actions.
 * AutoBind binds a handler on the model's event manager and queues the matching unbind for
 * destroy, so handlers don't outlive the component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using org.ElvoMex.Core.Model;

namespace org.ElvoMex.Core
{
    public class Binder : MonoBehaviourPathEx
    {
        private readonly List<Action> _awakeActions = new();
        private readonly List<Action> _startActions = new();
        private readonly List<Action> _enableActions = new();
        private readonly List<Action> _disableActions = new();
        private readonly List<Action> _destroyActions = new();

        /// <summary>
        /// Always the global instance, so all binders share one model.
        /// </summary>
        public DynamicModel Model => Settings.Model.Instance;

        protected void AddAwake(Action action) => _awakeActions.Add(action);

        protected void AddStart(Action action) => _startActions.Add(action);

        protected void AddEnable(Action action) => _enableActions.Add(action);

        protected void AddDisable(Action action) => _disableActions.Add(action);

        protected void AddDestroy(Action action) => _destroyActions.Add(action);

        protected virtual void BindOnStart()
        {
        }

        protected void AutoBind(string eventName, Action handler)
        {
            Model.EventManager.Bind(eventName, handler);
            AddDestroy(() => Model.EventManager.UnBind(eventName, handler));
        }

        protected void AutoBind<T>(string eventName, Action<T> handler)
        {
            Model.EventManager.Bind(eventName, handler);
            AddDestroy(() => Model.EventManager.UnBind(eventName, handler));
        }

        protected void AutoBind<T1, T2>(string eventName, Action<T1, T2> handler)
        {
            Model.EventManager.Bind(eventName, handler);
            AddDestroy(() => Model.EventManager.UnBind(eventName, handler));
        }

        /// <summary>
        /// An action added after a phase has run does not run for that phase.
        /// </summary>
        private void Awake() => _awakeActions.ForEach(a => a());

        private void Start()
        {
            BindOnStart();
            _startActions.ForEach(a => a());
        }

        private void OnEnable() => _enableActions.ForEach(a => a());

        private void OnDisable() => _disableActions.ForEach(a => a());

        /// <summary>
        /// Iterates over a copy, so destroy actions may add further actions without disturbing the
        /// loop.
        /// </summary>
        private void OnDestroy() => _destroyActions.ToList().ForEach(a => a());
    }
}
