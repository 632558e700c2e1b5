// The scenes, built in code as Unity would load them: the loading scene, MainScene and the collide test scene.
using FairyGUI;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        // An object with a UIPanel showing the loading view and loadController; its async load of "MainScene" builds that.
        public static void BuildLoading()
        {
            EngineLoop.onLoadScene = Load;
            var go = Inactive("Loading");
            Panel(go, "loading", "main");
            go.AddComponent<loadController>();
            go.SetActive(true);
        }

        // Main Camera (mainController, camera, and the AudioManager with the music source, the one the mute switch mutes,
        // and the effect source) and the HUD (MainUIView).
        public static void BuildMain()
        {
            EngineLoop.onLoadScene = Load;
            var camera = Inactive("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioSource>();
            var effect = camera.AddComponent<AudioSource>();
            camera.AddComponent<AudioManager>().audioSourceEffect = effect;
            camera.AddComponent<mainController>().cameraObj = camera;

            var hud = Inactive("HUD");
            Panel(hud, "zhujiemian", "main");
            hud.AddComponent<MainUIView>();

            // All Awakes here; the Starts come with the first frame, mainController's first.
            camera.SetActive(true);
            hud.SetActive(true);
        }

        // startGame with three cubes (Rigidbody, BoxCollider and colliderForce each, 3 apart on x; no ground, so no gravity) and a sphere.
        public static void BuildCollide()
        {
            EngineLoop.onLoadScene = Load;
            var camera = Inactive("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 2, -10);
            var game = Inactive("startGame");
            var script = game.AddComponent<startGame>();
            script.cubeObjArr = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                var cube = new GameObject("Cube" + (i + 1));
                cube.transform.position = new Vector3(3 - 3 * i, 0, 0);
                cube.AddComponent<BoxCollider>();
                cube.AddComponent<Rigidbody>().useGravity = false;
                cube.AddComponent<colliderForce>();
                script.cubeObjArr[i] = cube;
            }
            script.sphereObj = new GameObject("Sphere");
            script.sphereObj.transform.position = new Vector3(0, 3, 0);
            script.sphereObj.AddComponent<SphereCollider>();
            camera.SetActive(true);
            game.SetActive(true);
        }

        static void Load(string scene)
        {
            EngineLoop.UnloadScene();
            if (scene == "MainScene") BuildMain();
            else Debug.LogError("No scene " + scene);
        }

        // Built inactive so that Inspector values are in place before Awake.
        static GameObject Inactive(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        static void Panel(GameObject go, string package, string component)
        {
            var panel = go.AddComponent<UIPanel>();
            panel.packageName = package;
            panel.componentName = component;
        }
    }
}
