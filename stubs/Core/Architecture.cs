// Stand-in for the maker's core framework, ElleLia.Core.Architecture: project, scene and object
// containers that register, look up, initialize, tick and dispose their elements; logic managers,
// object installers and database assets. Written from the module's calls; not the framework.
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.Core.Architecture.Data
{
    public interface IInitializeElement
    {
        void InitializeElement();
    }

    public interface ITickElement
    {
        void TickElement();
    }

    public interface IDisposeElement
    {
        void DisposeElement();
    }

    public interface IContainer
    {
        void Register(object p_element);
        /// <summary>
        /// The first registered element of the type; when there is none, null, with an error logged
        /// if asked.
        /// </summary>
        T GetElement<T>(bool p_logError = true);
        T[] GetElements<T>(bool p_logError = true);
    }

    public interface IProjectContainer : IContainer { }

    public interface ISceneContainer : IContainer
    {
        IProjectContainer Project { get; }
    }

    public interface IObjectContainer : IContainer
    {
        ISceneContainer Scene { get; }
    }

    /// <summary>
    /// Elements and the child containers below it, driven together: Initialize once everything is
    /// installed, Tick every frame, Dispose at the end.
    /// </summary>
    public abstract class ElementContainer : IContainer
    {
        private readonly List<object> _elements = new List<object>();
        private readonly List<ElementContainer> _children = new List<ElementContainer>();
        private int _initialized;

        protected ElementContainer(ElementContainer p_parent)
        {
            p_parent?._children.Add(this);
        }

        public void Register(object p_element)
        {
            _elements.Add(p_element);
        }

        public T GetElement<T>(bool p_logError = true)
        {
            return GetElements<T>(p_logError).FirstOrDefault();
        }

        public T[] GetElements<T>(bool p_logError = true)
        {
            T[] elements = _elements.OfType<T>().ToArray();
            if (elements.Length == 0 && p_logError)
            {
                Debug.LogError($"{GetType().Name} holds no {typeof(T).Name}");
            }

            return elements;
        }

        /// <summary>
        /// Initializes the elements registered since the last call, then the children's.
        /// </summary>
        public void Initialize()
        {
            for (; _initialized < _elements.Count; _initialized++)
            {
                (_elements[_initialized] as IInitializeElement)?.InitializeElement();
            }

            _children.ToList().ForEach(c => c.Initialize());
        }

        public void Tick()
        {
            _elements.OfType<ITickElement>().ToList().ForEach(e => e.TickElement());
            _children.ToList().ForEach(c => c.Tick());
        }

        public void Dispose()
        {
            _children.ToList().ForEach(c => c.Dispose());
            _elements.OfType<IDisposeElement>().ToList().ForEach(e => e.DisposeElement());
        }
    }

    public class ProjectContainer : ElementContainer, IProjectContainer
    {
        public ProjectContainer() : base(null) { }
    }

    public class SceneContainer : ElementContainer, ISceneContainer
    {
        public IProjectContainer Project { get; }

        public SceneContainer(ProjectContainer p_project) : base(p_project)
        {
            Project = p_project;
        }
    }

    public class ObjectContainer : ElementContainer, IObjectContainer
    {
        public ISceneContainer Scene { get; }

        public ObjectContainer(SceneContainer p_scene) : base(p_scene)
        {
            Scene = p_scene;
        }
    }

    [Serializable]
    public struct UintID
    {
        public UintID(uint p_value)
        {
            Value = p_value;
        }

        public uint Value { get; }
    }

    public interface IDatabaseElement
    {
        UintID ElementID { get; set; }
        string ElementName { get; }
    }

    public abstract class DatabaseElementSO : ScriptableObject, IDatabaseElement
    {
        [SerializeField] private UintID _elementId;

        public UintID ElementID { get => _elementId; set => _elementId = value; }
        public virtual string ElementName => name;
    }

    public abstract class DatabaseSO<T> : ScriptableObject where T : IDatabaseElement
    {
        public abstract T[] Elements { get; set; }
    }
}

namespace ElleLia.Core.Architecture.Logic
{
    public interface ILogicManager<T> where T : IContainer
    {
        T Container { get; }
    }

    /// <summary>
    /// Registers itself with its container when built.
    /// </summary>
    public abstract class LogicManager<T> : ILogicManager<T> where T : IContainer
    {
        public T Container { get; }

        protected LogicManager(T p_container)
        {
            Container = p_container;
            Container.Register(this);
        }
    }

    /// <summary>
    /// Fills an object's container; the object's ObjectInstaller runs it.
    /// </summary>
    public abstract class ObjectContainerInstaller : MonoBehaviour
    {
        public IObjectContainer Container { get; internal set; }

        public abstract void Install();
    }

    /// <summary>
    /// Gives its object a container and runs the object's container installers into it.
    /// </summary>
    public class ObjectInstaller : MonoBehaviour
    {
        public IObjectContainer ObjectContainer { get; private set; }

        public void Install(SceneContainer p_scene)
        {
            ObjectContainer = new ObjectContainer(p_scene);
            foreach (ObjectContainerInstaller installer in gameObject.GetComponents<ObjectContainerInstaller>())
            {
                installer.Container = ObjectContainer;
                installer.Install();
            }
        }
    }
}
