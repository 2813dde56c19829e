/*
 * Finds what the instigator is looking at and starts interactions with it, honouring blocks per
 * definition. RaycastForInteractable sphere-casts along the subclass's ray and filters the hit by
 * the scene config's layers. It then climbs to the nearest ObjectInstaller and picks that
 * container's highest-priority selectable interactable. TryStartInteraction checks CanInteract,
 * availability and the block lookup, asks the interactable to create an Interaction, and either
 * starts it at once or waits in a coroutine until it is no longer delayed. BlockInteractions and
 * UnlockInteractions keep _blockedInteractionsLookup keyed by definition ID, with one list entry
 * per blocker.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Detection.Data;
using ElleLia.Core.Detection.Logic;
using ElleLia.Core.Management.Logic;
using ElleLia.VF.Interaction.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using ElleLia.Helpers;
using ElleLia.VF.Notification.Logic;
using UnityEngine;
using INotificationSceneManager = ElleLia.VF.Notification.Logic.INotificationSceneManager;

namespace ElleLia.VF.Interaction.Logic
{
    public abstract class InteractionObjectManager : LogicManager<IObjectContainer>, IInteractionObjectManager
    {
        public event Action<IInteractableObjectManager, RaycastHit> OnStartInteraction;
        public event Action<IInteractableObjectManager, RaycastHit> OnFinishInteraction;

        /// <summary>
        /// Set on each TryStartInteraction call that gets past the availability and block checks,
        /// and left unchanged when an earlier check rejects the call.
        /// </summary>
        public bool FromAnimationEvent { get; private set; }
        public BoolDelegate CanInteract { get; set; }
        public Interaction CurrentInteraction { get; protected set; }

        /// <summary>
        /// Keyed by a definition's ElementID value, each list holding that ID's active blockers;
        /// BlockInteractions always adds with at least one entry and UnlockInteractions removes a
        /// key once its list empties, so a present key means blocked.
        /// </summary>
        protected readonly Dictionary<uint, List<InteractionBlockerData>> _blockedInteractionsLookup;
        protected readonly InteractionObjectConfigSO _config;
        protected readonly IInteractionSceneManager _sceneManager;
        protected readonly IDetectionSceneManager _detectionManager;
        protected readonly INotificationSceneManager _notificationManager;

        /// <summary>
        /// Subclasses supply the sphere-cast ray; RaycastDistance is its maximum length.
        /// </summary>
        protected abstract Vector3 RaycastOrigin { get; }
        protected abstract Vector3 RaycastDir { get; }
        protected abstract float RaycastDistance { get; }

        protected InteractionObjectManager(IObjectContainer p_container, InteractionObjectConfigSO p_config) : base(p_container)
        {
            _config = p_config;
            _blockedInteractionsLookup = new Dictionary<uint, List<InteractionBlockerData>>();
            // Looked up from the scene once at construction and reused for every cast, block
            // notification and config read.
            _detectionManager = Container.Scene.GetElement<IDetectionSceneManager>(true);
            _notificationManager = Container.Scene.GetElement<INotificationSceneManager>(true);
            _sceneManager = Container.Scene.GetElement<IInteractionSceneManager>(true);
        }

        public bool RaycastForInteractable(out RaycastHit p_raycastHit, out IInteractableObjectManager p_interactable)
        {
            p_interactable = null;
            // Inverting the ignore mask lets the cast hit every layer except the ignored ones, and
            // the hit is checked against InteractionLayers afterwards, so a nearer object on a
            // non-interaction layer blocks the view and the call returns false.
            int layerMask = ~(int)_sceneManager.Config.InteractionIgnoreLayers;
            // The 0.05 radius widens the ray slightly, so targets just off the exact centre line
            // still register.
            if (!Physics.SphereCast(RaycastOrigin, 0.05f, RaycastDir, out p_raycastHit, RaycastDistance, layerMask)) return false;

            var t = p_raycastHit.transform;
            if (!CheckLayerMask(t.gameObject, _sceneManager.Config.InteractionLayers)) return false;

            p_interactable = GetInteractableManagerFromTransform(t);
            // An interactable without a DetectableTransform counts as a miss, although
            // p_interactable is still set to it.
            return p_interactable != null && p_interactable.DetectableTransform != null;
        }

        private bool CheckLayerMask(GameObject p_gameObject, LayerMask p_layerMask)
        {
            // ORing the object's layer bit into the mask leaves the mask unchanged only if that
            // bit was already set; e.g. mask 0b0100 with layer 2 gives 0b0100 and passes, layer 3
            // gives 0b1100 and fails.
            int layerMask = (int)p_layerMask | 1 << p_gameObject.layer;
            return (int)p_layerMask == layerMask;
        }

        private IInteractableObjectManager GetInteractableManagerFromTransform(Transform p_transform)
        {
            return GetInteractableManagerFromObjectInstaller(p_transform);
        }

        private IInteractableObjectManager GetInteractableManagerFromObjectInstaller(Transform p_transform)
        {
            var installer = p_transform.GetComponent<ObjectInstaller>();
            if (installer == null)
            {
                // Climbs at most 10 parents looking for an ObjectInstaller; the update clause
                // re-reads the component after each step, and a null parent ends the search with
                // installer still null.
                for (int i = 0; installer == null && i < 10; installer = p_transform.GetComponent<ObjectInstaller>())
                {
                    i++;
                    p_transform = p_transform.parent;
                    if (p_transform == null) break;
                }
            }
            var interactableManagers = Array.Empty<IInteractableObjectManager>();
            if (installer != null && installer.ObjectContainer != null) interactableManagers = installer.ObjectContainer.GetElements<IInteractableObjectManager>(false);
            // No installer, no container, or no interactable managers in it all give null.
            if (interactableManagers.Length == 0) return null;
            IInteractableObjectManager highestPriorityInteractableManager = null;
            // The strict greater-than means that among equal priorities the first one returned by
            // GetElements wins; managers without a definition or that can't be selected are
            // skipped, so the result can be null even when managers exist.
            int maxPriority = int.MinValue;
            foreach (var manager in interactableManagers)
            {
                if (manager.InteractionDefinition == null || !manager.CanBeSelected || manager.InteractionDefinition.Priority <= maxPriority) continue;
                maxPriority = manager.InteractionDefinition.Priority;
                highestPriorityInteractableManager = manager;
            }
            return highestPriorityInteractableManager;
        }

        protected bool TryStartInteraction(IInteractableObjectManager p_interactable, RaycastHit p_hit, bool p_fromAnimationEvent = false)
        {
            // Here a null CanInteract means no restriction; only a delegate that is present and
            // fails stops the start.
            if (CanInteract != null && !CanInteract.InvokeAllMembers())
            {
                Debug.LogError("Can't Interact due to delegate!");
                return false;
            }

            if (!p_interactable.InteractionDefinition.InteractionAvailable)
            {
                Debug.LogError("Interaction is not available in the demo!");
                return false;
            }

            var id = p_interactable.InteractionDefinition.ElementID.Value;
            // Any remaining blocker for this definition ID blocks it, and only the first blocker
            // in the list is passed to OnInteractionBlocked.
            if (_blockedInteractionsLookup.TryGetValue(id, out var list))
            {
                Debug.LogError("Interaction is blocked!");
                OnInteractionBlocked(list[0]);
                return false;
            }

            FromAnimationEvent = p_fromAnimationEvent;

            // The interactable decides whether an Interaction is created; on false nothing else
            // changes and CurrentInteraction keeps its previous value.
            if (p_interactable.TryCreateInteraction(this, p_hit, out var interaction))
            {
                CurrentInteraction = interaction;
                // A delayed interaction becomes CurrentInteraction now, but its events are hooked
                // up and it is started only by the coroutine once IsDelayed turns false.
                if (interaction.IsDelayed)
                {
                    var coroutines = Container.Scene.Project.GetElement<ICoroutinesProjectManager>(true);
                    coroutines.StartCoroutine(StartInteractionCoroutine(p_interactable, p_hit), this);
                        
                }
                else
                {
                    AssignCurrentInteractionEvents(p_interactable, p_hit);
                    CurrentInteraction.StartInteraction();
                }
                return true;
            }
            return false;
        }

        private void AssignCurrentInteractionEvents(IInteractableObjectManager p_interactable, RaycastHit p_hit)
        {
            // The subclass hooks are subscribed before the public events, so they run first; since
            // Interaction clears its events after invoking them, these subscriptions cover exactly
            // one start and one finish.
            CurrentInteraction.OnStartInteraction += StartInteraction;
            CurrentInteraction.OnFinishInteraction += FinishInteraction;
            CurrentInteraction.OnStartInteraction += () => OnStartInteraction?.Invoke(p_interactable, p_hit);
            CurrentInteraction.OnFinishInteraction += () => OnFinishInteraction?.Invoke(p_interactable, p_hit);
            // Runs after the handlers are attached, on the interaction now stored in
            // CurrentInteraction.
            CurrentInteraction.Interactable.AssignToInteraction();
        }

        private IEnumerator StartInteractionCoroutine(IInteractableObjectManager p_interactable, RaycastHit p_hit)
        {
            while (CurrentInteraction.IsDelayed ) yield return null;
            AssignCurrentInteractionEvents(p_interactable, p_hit);
            CurrentInteraction.StartInteraction();
        }

        /// <summary>
        /// Hooks for subclasses whose base versions do nothing; StartInteraction and
        /// FinishInteraction are reached through the Interaction's own events.
        /// </summary>
        protected virtual void OnInteractionBlocked(InteractionBlockerData p_data)
        { }

        protected virtual void StartInteraction()
        { }
        protected virtual void FinishInteraction()
        { }

        public void BlockInteractions(InteractionDefinitionSO[] p_definitions, InteractionBlockerData p_data)
        {
            // A null or empty definitions array, or data without a Blocker, is ignored; the same
            // blocker added twice for one ID is stored twice and needs two unlocks.
            if (p_definitions == null || p_definitions.Length <= 0 || p_data.Blocker == null) return;
            for (int i = 0; i < p_definitions.Length; i++)
            {
                var id = p_definitions[i].ElementID.Value;
                if (_blockedInteractionsLookup.TryGetValue(id, out var list))
                {
                    list.Add(p_data);
                }
                else _blockedInteractionsLookup.Add(id, new() { p_data });
            }
            
        }
        /// <summary>
        /// For each given definition, removes the first entry whose Blocker matches p_blocker and
        /// drops the ID's key once its list is empty, which makes that ID startable again in
        /// TryStartInteraction.
        /// </summary>
        public void UnlockInteractions(InteractionDefinitionSO[] p_definitions, object p_blocker)
        {
            if (p_definitions == null || p_definitions.Length <= 0 || p_blocker == null) return;
            for (int i = 0; i < p_definitions.Length; i++)
            {
                var id = p_definitions[i].ElementID.Value;
                // Scans for the single key equal to id; every path out of a match breaks, so no
                // later key is visited.
                foreach (var (key, blockerList) in _blockedInteractionsLookup)
                {
                    if (key != id) continue;
                    int indexToBeRemoved = -1;
                    for (int j = 0; j < blockerList.Count; j++)
                    {
                        if (blockerList[j].Blocker != p_blocker) continue;
                        indexToBeRemoved = j;
                        break;
                    }
                    if (indexToBeRemoved < 0) break;
                    blockerList.RemoveAt(indexToBeRemoved);
                    break;
                }
                // A blocker that was never registered leaves the list untouched, and the key stays
                // while other blockers remain.
                if (_blockedInteractionsLookup.ContainsKey(id) && _blockedInteractionsLookup[id].Count == 0) _blockedInteractionsLookup.Remove(id);
            }
        }
    }
}
