/*
 * Keeps one persistent audio listener that follows the battle camera. Initialize enables the
 * listener and reads the minimum and maximum heights. SetCameraController then attaches it under a
 * container in the tactical view, and DropCameraController detaches it. While attached, each frame
 * places the listener where the screen-centre ray meets a horizontal plane, lifted by a height
 * that grows with zoom. Until SetCameraController is called, Update does nothing.
 */
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Game.Sound
{
    using global::Game.Tactical;
    using global::Game.Tactical.View;
    using System;

    [RequireComponent(typeof(AudioListener))]
    public class AudioListenerController : MonoBehaviour
    {
        private CameraController cameraController;

        public GameObject AudioSourcesContainer;

        private Plane plane;
        private float minH;
        private float maxH;

        private void Awake()
        {
            // The search includes this instance, so one that wakes while another already exists
            // destroys its own GameObject.
            var scripts = FindObjectsOfType<AudioListenerController>();
            if (scripts.Length > 1)
                Destroy(gameObject);
        }

        public void Start()
        {
            DontDestroyOnLoad(this);
            transform.localPosition = Vector3.zero;

            // This is a default plane through the world origin, replaced by the container's plane
            // once a camera controller is attached.
            plane = new Plane(Vector3.up, Vector3.zero);
        }

        public void Initialize(SoundManager sm)
        {
            if (sm == null) throw new ArgumentNullException("sm");

            GetComponent<AudioListener>().enabled = true;

            // Update adds a height between these two values above the ray hit point.
            minH = sm.SoundData.GlobalSettings.BattleAudioListenerMinDistance;
            maxH = sm.SoundData.GlobalSettings.BattleAudioListenerMaxDistance;

            RemoveAudioListeners();
            SoundManager.Log.Info("AudioListenerController initialized");
        }

        private void RemoveAudioListeners()
        {
        }

        /// <summary>
        /// Вызывается для объекта, у которого Listener перемещается следом за камерой (в бою). Attach.
        /// </summary>
        /// <param name="camController"></param>
        public void SetCameraController(CameraController camController)
        {
            if (camController == null)
                throw new ArgumentNullException("camController");

            // setup 
            this.cameraController = camController;

            // Requires a TacticalViewInstance in the scene to parent the container under.
            GameObject container_go = FindObjectOfType<TacticalViewInstance>().gameObject;

            // add a intermediate object for smooth translation  during transition from the CamrMock to the MainCamera
            GameObject audioListener = new GameObject("AudioListenerContainer");
            audioListener.transform.parent = container_go.transform;
            audioListener.transform.localPosition = Vector3.zero;
            // Offsetting two copies of the container position along x and z gives three points
            // spanning a horizontal plane at the container's height.
            Vector3 p1 = audioListener.transform.position;
            Vector3 p2 = audioListener.transform.position;
            Vector3 p3 = audioListener.transform.position;
            p2.x -= 1;
            p3.z -= 1;
            plane.Set3Points(p1, p2, p3);


            transform.parent = audioListener.transform;

            // remove the audioListener from the camera
            var mainCamera_audioListener = this.cameraController.mainCamera.gameObject.GetComponent<AudioListener>();
            // Removing the camera's listener leaves this one as the only active listener.
            if (mainCamera_audioListener != null)
                GameObject.Destroy(mainCamera_audioListener);
        }

        /// <summary>
        /// Вызывается для объекта, у которого Listener перемещается следом за камерой (в бою). Detach.
        /// </summary>
        public void DropCameraController()
        {
            this.cameraController = null;
            // DontDestroyOnLoad applies only to root objects, so the listener is unparented before
            // it is called again.
            transform.parent = null;
            DontDestroyOnLoad(this);
        }

        private void Update()
        {
            if (this.cameraController == null)
                return;

            Ray ray = this.cameraController.mainCamera.ScreenPointToRay(
                new Vector3(
                   Screen.width / 2,
                   Screen.height / 2
                ));

            float distance;
            // If the ray misses the plane, for example when it runs parallel to it, the listener
            // keeps its last position.
            if (plane.Raycast(ray, out distance))
            {
                Vector3 newPos = ray.GetPoint(distance);
                float z = Mathf.Clamp(cameraController.CurrentPercentZoom, cameraController.MinZoomPrc, cameraController.MaxZoomPrc);
                // The zoom is normalised to the range 0 to 1. For example, with a zoom range of 20
                // to 80 and a current zoom of 50, z is 0.5. With heights of 10 and 30, the
                // listener then sits 20 units above the hit point.
                z = (z - cameraController.MinZoomPrc) / (cameraController.MaxZoomPrc - cameraController.MinZoomPrc);
                newPos.y = newPos.y + (minH + z * (maxH - minH));
                transform.position = newPos;
            }
        }

    }
}
