/*
 * Zenject installer asset that binds the scene interaction manager as one eagerly created instance
 * and passes the configured scene config as its constructor argument.
 */
using ElleLia.VF.Interaction.Data;
using Zenject;
using UnityEngine;

namespace ElleLia.VF.Interaction.Logic
{
    [CreateAssetMenu(menuName = "Installers/Interaction/Interaction Scene Installer")]
    public class InteractionSceneInstallerSO : ScriptableObjectInstaller
    {
        [SerializeField] private InteractionSceneConfigSO _config;

        public override void InstallBindings()
        {
            Container.Bind<IInteractionSceneManager>().To<InteractionSceneManager>().AsSingle().WithArguments(_config).NonLazy();
        }
    }
}
