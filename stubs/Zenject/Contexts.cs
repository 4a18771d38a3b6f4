// Stand-in for Zenject 4.x (DI container): installers and the contexts that run them.
// ProjectContext owns the root container (built by the program's start with ProjectContext.Create, as
// there is no prefab on disk); SceneContext makes a child container for a scene. Each context installs,
// injects its objects, makes the NonLazy bindings, calls IInitializable.Initialize in binding order,
// ticks ITickable/ILateTickable from its own Update/LateUpdate and disposes IDisposable in OnDestroy.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public abstract class Installer
    {
        [Inject]
        private DiContainer _container;

        protected DiContainer Container
        {
            get { return _container; }
        }

        public abstract void InstallBindings();
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        [Inject]
        private DiContainer _container;

        protected DiContainer Container
        {
            get { return _container; }
        }

        public abstract void InstallBindings();
    }

    public abstract class ScriptableObjectInstaller : ScriptableObject
    {
        [Inject]
        private DiContainer _container;

        protected DiContainer Container
        {
            get { return _container; }
        }

        public abstract void InstallBindings();
    }

    // The install-and-run sequence shared by both contexts.
    internal sealed class ContextKernel
    {
        private readonly DiContainer _container;
        private List<ITickable> _tickables = new List<ITickable>();
        private List<ILateTickable> _lateTickables = new List<ILateTickable>();
        private List<IDisposable> _disposables = new List<IDisposable>();
        private bool _disposed;

        public ContextKernel(DiContainer container)
        {
            _container = container;
        }

        // ScriptableObject installers run first, then MonoInstallers, each in list order.
        public void Run(IEnumerable<ScriptableObjectInstaller> soInstallers, IEnumerable<MonoInstaller> monoInstallers, IEnumerable<MonoBehaviour> toInject)
        {
            foreach (var installer in soInstallers.Where(i => i != null))
            {
                _container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (var installer in monoInstallers.Where(i => i != null))
            {
                _container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (var mb in toInject.ToList())
            {
                _container.InjectOnce(mb);
            }
            _container.InjectBoundInstances();
            _container.ResolveNonLazy();
            var initializables = _container.ResolveAllLocal<IInitializable>();
            _tickables = _container.ResolveAllLocal<ITickable>();
            _lateTickables = _container.ResolveAllLocal<ILateTickable>();
            _disposables = _container.ResolveAllLocal<IDisposable>();
            foreach (var i in initializables)
            {
                i.Initialize();
            }
        }

        public void Tick()
        {
            foreach (var t in _tickables)
            {
                t.Tick();
            }
        }

        public void LateTick()
        {
            foreach (var t in _lateTickables)
            {
                t.LateTick();
            }
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            foreach (var d in _disposables)
            {
                try
                {
                    d.Dispose();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public class ProjectContext : MonoBehaviour
    {
        private static ProjectContext _instance;
        private DiContainer _container;
        private ContextKernel _kernel;

        public DiContainer Container
        {
            get { return _container; }
        }

        // Like the library without a ProjectContext prefab: an empty context is made on first use.
        public static ProjectContext Instance
        {
            get
            {
                if (_instance == null)
                {
                    Create(new MonoInstaller[0], new ScriptableObjectInstaller[0]);
                }
                return _instance;
            }
        }

        // Stand-in only (the library instantiates a prefab from Resources): makes the "ProjectContext"
        // GameObject (DontDestroyOnLoad), moves the given MonoInstallers' objects under it, installs and runs.
        public static ProjectContext Create(IEnumerable<MonoInstaller> installers, IEnumerable<ScriptableObjectInstaller> scriptableObjectInstallers)
        {
            if (_instance != null)
            {
                throw new ZenjectException("A ProjectContext already exists; call ProjectContext.Reset() first");
            }
            var go = new GameObject("ProjectContext");
            DontDestroyOnLoad(go);
            var context = go.AddComponent<ProjectContext>();
            _instance = context;
            context._container = new DiContainer { DefaultParent = go.transform };
            context._kernel = new ContextKernel(context._container);
            var given = (installers ?? Enumerable.Empty<MonoInstaller>()).Where(i => i != null).ToList();
            foreach (var installer in given)
            {
                var root = installer.transform.root;
                if (root != go.transform)
                {
                    root.SetParent(go.transform, false);
                }
            }
            var monoInstallers = given.Concat(go.GetComponentsInChildren<MonoInstaller>(true)).Distinct().ToList();
            try
            {
                context._kernel.Run(scriptableObjectInstallers ?? Enumerable.Empty<ScriptableObjectInstaller>(), monoInstallers,
                    go.GetComponentsInChildren<MonoBehaviour>(true).Where(mb => !(mb is MonoInstaller) && !(mb is ProjectContext)));
            }
            catch
            {
                _instance = null;
                context._kernel = null;
                DestroyImmediate(go);
                throw;
            }
            return context;
        }

        // For tests: destroys the context (disposing its IDisposables) so the next Create starts afresh.
        public static void Reset()
        {
            if (_instance != null)
            {
                var context = _instance;
                _instance = null;
                context._kernel?.Dispose();
                DestroyImmediate(context.gameObject);
            }
        }

        private void Update()
        {
            _kernel?.Tick();
        }

        private void LateUpdate()
        {
            _kernel?.LateTick();
        }

        private void OnDestroy()
        {
            _kernel?.Dispose();
            if (ReferenceEquals(_instance, this))
            {
                _instance = null;
            }
        }
    }

    // Add it to an inactive scene object, fill Installers, then call Run() or activate it (its Awake runs it, as a scene's
    // does). Its container's parent is the ProjectContext's; the scene's MonoBehaviours are injected before NonLazy and
    // Initialize.
    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();
        public List<ScriptableObjectInstaller> ScriptableObjectInstallers = new List<ScriptableObjectInstaller>();
        private ContextKernel _kernel;
        private List<GameObject> _templates;

        public DiContainer Container { get; private set; }

        public bool HasRun
        {
            get { return _kernel != null; }
        }

        public void Run()
        {
            if (HasRun)
            {
                throw new ZenjectException("SceneContext.Run was already called");
            }
            Container = new DiContainer(ProjectContext.Instance.Container);
            _kernel = new ContextKernel(Container);
            // Evaluated after the installers ran: prefab templates named by bindings are skipped.
            var sceneObjects = gameObject.scene.GetRootGameObjects()
                .SelectMany(root => root.GetComponentsInChildren<MonoBehaviour>(true))
                .Where(mb => !(mb is MonoInstaller) && !(mb is SceneContext) && !IsTemplate(mb.transform));
            _kernel.Run(ScriptableObjectInstallers, Installers, sceneObjects);
        }

        private bool IsTemplate(Transform t)
        {
            var templates = _templates ?? (_templates = Container.PrefabTemplates());
            for (; t != null; t = t.parent)
            {
                if (templates.Any(g => ReferenceEquals(g, t.gameObject)))
                {
                    return true;
                }
            }
            return false;
        }

        private void Awake()
        {
            if (!HasRun)
            {
                Run();
            }
        }

        private void Update()
        {
            _kernel?.Tick();
        }

        private void LateUpdate()
        {
            _kernel?.LateTick();
        }

        private void OnDestroy()
        {
            _kernel?.Dispose();
        }
    }
}
