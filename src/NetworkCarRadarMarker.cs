/*
 * Places a translucent marker on a semicircular arc in the network radar panel to show which way
 * this car lies from the current car. Initialize must run first: it creates the marker under the
 * panel and sets ready, after which Update repositions it each frame. Outside multiplayer the
 * component and its marker destroy themselves.
 */
using UnityEngine;
using System;

public class NetworkCarRadarMarker : GaldaRa.Network.NetworkBehaviour
{
    public GameObject marker;
    public Transform markerTransform;
    public Transform targetTransform;
    public Transform sourceTransform;
    public Camera destiny;

    private Vector3 direction;
    private float angle;
    private Vector2 _viewportMin;
    private Vector2 _viewportMax;
    public bool ready;

    private float angleOffset = Mathf.PI/2.0f;
    /// <summary>
    /// Reference layout size; radarRadius is divided by it to turn pixels into viewport units.
    /// </summary>
    private Vector3 nguiContent = new Vector3(1280f,720f);
    private Vector3 viewportCenter = new Vector3(0.5f, 0.5f);
    private Vector3 markerScale = new Vector3(1f, 0.5f, 1f);

    private float angleThreshold = Mathf.PI/2.0f;
    private float radarRadius = 260f;
    private float _offsetAdsY = 0.1f;

    protected override void Awake()
    {
        base.Awake();
    }
    void OnEnable()
    {
        if (Manager.Instance.gameMode != Manager.GameMode.Multiplayer)
        {
            if (marker)
                Destroy(marker);
            Destroy(this);
        }
    }

    public GameObject Initialize(Color color)
    {
        GameObject panelRadar = Manager.Instance.guiGameLogic.pnNetworkRadar;
        destiny = panelRadar.transform.parent.gameObject.camera;
        marker = NGUITools.AddChild(panelRadar, (GameObject)Resources.Load("Marker", typeof(GameObject)));
        markerTransform = marker.transform;
        targetTransform = this.transform;
        sourceTransform = Manager.Instance.gameLogic.currentCar;
        marker.name = "Marker#" + viewID;
        color.a = 0.4f;
        marker.GetComponent<UITexture>().color = color;
        SetViewportMaxMin(marker.GetComponent<UITexture>().localSize);
        ready = true;

        return marker;
    }

    private void LocateMarkerOnRadar(Transform marker, Transform target, Transform src, Camera dst)
    {
        Vector3 srcRight = src.up;
        Vector3 srcForward = src.forward;
        Vector3 position = Vector3.zero;
        Vector3 size = new Vector3 ((1f / nguiContent.x), (1f / nguiContent.y), 0f);
        // The direction is flattened to the horizontal plane, and the angle below is signed around
        // src.up: a target straight ahead gives 0, one directly to the right gives +π/2.
        direction = target.position - src.position;
        direction.y = 0;
        direction.Normalize();
        angle = Mathf.Atan2( Vector3.Dot(srcRight, Vector3.Cross(srcForward, direction)),
                             Vector3.Dot(srcForward, direction));

        // Targets behind the car are pinned to an end of the arc instead of wrapping below it.
        if (angle < -angleThreshold)
        {
            angle = -angleThreshold;
        }
        else if (angle > angleThreshold)
        {
            angle = angleThreshold;
        }
        angle = angle + angleOffset;

        // With the offset, angle runs 0..π: π/2 (ahead) gives (0, 1), the top; π gives (1, 0), the
        // right edge.
        position.x = -Mathf.Cos(angle);
        position.y = Mathf.Sin(angle);

        position.Normalize();
        // The radius becomes 260/1280 ≈ 0.20 of the viewport width and 260/720 ≈ 0.36 of its
        // height.
        position.x *= radarRadius * size.x;
        position.y *= radarRadius * size.y;

        marker.position = dst.ViewportToWorldPoint(viewportCenter + position);
        marker.rotation = Quaternion.identity;
        // Points the marker along its bearing, converted from radians to degrees.
        marker.Rotate(Vector3.forward, -(angle - angleOffset) * 180f / Mathf.PI);
        marker.localScale = markerScale;
    }
    public void SetViewportMaxMin(Vector2 textureSize)
    {
        _viewportMin = Vector2.zero;
        // Half the texture size as a viewport fraction, plus 0.1 on y: a 64-pixel-wide texture on
        // a 1280-pixel-wide screen gives an x range of 0.025 to 0.975.
        _viewportMin.x = textureSize.x / 2 / Screen.width;
        _viewportMin.y = textureSize.y / 2 / Screen.height + _offsetAdsY;
        _viewportMax = Vector2.zero;
        _viewportMax.x = 1 - _viewportMin.x;
        _viewportMax.y = 1 - _viewportMin.y;
    }

	private void Update() 
	{
        if (ready)
        {
            LocateMarkerOnRadar(markerTransform, targetTransform, sourceTransform, destiny);
        }
	}
    void OnDestroy(){
        Destroy(marker);
    }
}
