using UnityEngine;

namespace GaldaRa.Network.Minigames
{
    /// <summary>
    /// A race track: its child transforms are its points, reached one after the other by the
    /// player's car; the last one is the goal.
    /// </summary>
    public class Track : MonoBehaviour
    {
        public RacingMiniGameLogic raceLogic;
        public Transform[] points = new Transform[0];

        /// <summary>
        /// How near the car has to come to a point to reach it, in metres.
        /// </summary>
        public float reachDistance = 10f;

        /// <summary>
        /// Index of the point to reach next; -1 while the race is not on.
        /// </summary>
        public int currentPoint = -1;

        public void LoadTrackData()
        {
            points = new Transform[transform.childCount];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = transform.GetChild(i);
            }
        }

        public void PrepareTrack()
        {
            gameObject.SetActive(true);
            currentPoint = -1;
            foreach (Transform point in points)
            {
                point.gameObject.SetActive(false);
            }
        }

        public void StartTrack()
        {
            GoToPoint(0);
        }

        public void DisableTrack()
        {
            currentPoint = -1;
            gameObject.SetActive(false);
            raceLogic.SetTargetForWaypointArrow(null);
        }

        void Update()
        {
            if (currentPoint < 0 || currentPoint >= points.Length)
                return;

            Transform car = Manager.Instance.gameLogic.currentCar;
            if (car != null && Vector3.Distance(car.position, points[currentPoint].position) <= reachDistance)
            {
                points[currentPoint].gameObject.SetActive(false);
                if (currentPoint == points.Length - 1)
                {
                    currentPoint = -1;
                    raceLogic.GoalReached();
                }
                else
                {
                    GoToPoint(currentPoint + 1);
                }
            }
        }

        private void GoToPoint(int index)
        {
            currentPoint = index;
            points[index].gameObject.SetActive(true);
            raceLogic.SetTargetForWaypointArrow(points[index]);
        }
    }
}
