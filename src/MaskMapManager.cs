using UnityEngine;

/// <summary>
/// Keeps the car marker fixed and moves and turns the map under it, while the ghost marker moves
/// over the map.
/// </summary>
public class MaskMapManager: MonoBehaviour {
    public Transform miniMap;

    //Root of all (Static position)
    private GameObject miniMapRoot;

    public Transform carTransform;
    public Transform carPositionMarker;
    public Transform ghostTransform;

    public Transform ghostPositionMarker;

    //Map
    public Transform trackLocatorTopLeft;

    public Transform trackLocatorBottomRight;

    //Texture Map
    UITexture miniMapTexture;

    float mapWidth;
    float mapHeight;
    float miniMapWidth;
    float miniMapHeight;

    public MaskMapManager() {}

    // Use this for initialization
    void Start() {
        //Create Static original
        miniMapRoot = new GameObject("miniMapRoot");

        // Sibling of miniMap, so the root sits in the same UI space before miniMap is moved under
        // it.
        miniMapRoot.transform.parent = miniMap.parent;

        miniMapRoot.transform.position = Vector3.zero;
        miniMapRoot.transform.rotation = Quaternion.identity;
        miniMapRoot.transform.localScale = Vector3.one;

        //Make moving miniMap child of static original
        miniMap.parent = miniMapRoot.transform;

        // Abs keeps the world extent positive whichever way the locators lie; equal locator
        // positions make it zero and every map position infinite or NaN.
        mapWidth = Mathf.Abs(trackLocatorBottomRight.position.x - trackLocatorTopLeft.position.x);
        mapHeight = Mathf.Abs(trackLocatorBottomRight.position.z - trackLocatorTopLeft.position.z);

        // Texture size in UI units, used to scale world offsets onto the map.
        miniMapTexture = miniMap.gameObject.GetComponentInChildren<UITexture>();
        miniMapWidth = miniMapTexture.width;
        miniMapHeight = miniMapTexture.height;
    }

    void LateUpdate() {
        //Update the car arrow
        if (carTransform) {
            // Without a car the map stops following and keeps its last position.
            carPositionMarker.gameObject.SetActive(carTransform.gameObject.activeInHierarchy);
            UpdateMap();
        }

        //Update the ghost arrow
        if (ghostTransform) {
            UpdatePositionMarker(ghostPositionMarker, ghostTransform);
        }
    }

    //Updating Map using Car position and a mapping tag's position
    void UpdateMap() {
        //Locate car mini map and position locally
        float Xpos = ((carTransform.position.x - trackLocatorTopLeft.position.x) / mapWidth) * miniMapWidth - (miniMapWidth * 0.5f);
        // Z adds half the height while X subtracts half the width, since world Z and UI Y run
        // opposite ways from the top-left locator.
        float Zpos = ((carTransform.position.z - trackLocatorTopLeft.position.z) / mapHeight) * miniMapHeight + (miniMapHeight * 0.5f);

        Vector3 mapPos = new Vector3(Xpos, Zpos, 0);

        //locate object localy and assign to position marker
        miniMap.localPosition = (Vector3.zero - mapPos);
        // The root pivots on the marker, so turning by the car's heading spins the map around the
        // car.
        miniMapRoot.transform.localPosition = carPositionMarker.localPosition;
        miniMapRoot.transform.localEulerAngles = new Vector3(0, 0, carTransform.eulerAngles.y);
    }

    //Updating Position Marker Generalised
    void UpdatePositionMarker(Transform marker, Transform car) {
        marker.gameObject.SetActive(car.gameObject.activeInHierarchy);

        //Locate car Short miniMap position
        float Xpos = ((car.position.x - trackLocatorTopLeft.position.x) / mapWidth) * miniMapWidth - (miniMapWidth * 0.5f);
        float Zpos = ((car.position.z - trackLocatorTopLeft.position.z) / mapHeight) * miniMapHeight + (miniMapHeight * 0.5f);
        Vector3 mapPos = new Vector3(Xpos, Zpos, 0);

        //locate object localy and assign to position marker
        marker.localPosition = mapPos;
    }


}
