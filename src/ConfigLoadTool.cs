/*
 * Component that sets the static Instance to itself on Awake or Init, so the latest one wins.
 */
using UnityEngine;
namespace Alchemy {
    public class ConfigLoadTool : MonoBehaviour
    {
        public static ConfigLoadTool Instance;
        private void Awake()
        {
            Init();
        }
        public void Init()
        {
            Instance = this;
        }
    }
}
