/*
 * Builds a small branching tree from prefab pieces, all parented to this object. A rotated trunk
 * comes first. BuildTree then places two branches at each node, one leaning each way from the
 * incoming angle by a random 20 to 69 degrees. It recurses into each branch's end until the depth
 * reaches 0, where it adds leaf tops. Deeper branches are shorter by 0.2 per level. The depth is
 * iterationNum when customIterationNum is set, otherwise a random 0 or 1.
 */
using UnityEngine;

public class LSystem : MonoBehaviour
{
    public GameObject treeBranch;
    public GameObject treeTop;
    public bool customIterationNum = false;
    public int iterationNum;
    /// <summary>
    /// The depth at the root; BuildTree shrinks each level by 0.2 times (startingIterationNum -
    /// current depth).
    /// </summary>
    private int startingIterationNum;
    // One generator for all trees: generators seeded from the clock within the same millisecond
    // give the same numbers, so every branch would turn alike.
    private static System.Random random = new System.Random();

    void Start()
    {
        // Instantiate places the trunk at world origin; setting localPosition to zero afterwards
        // moves it onto this tree's own position.
        GameObject trunk = Instantiate(treeBranch, new Vector3(0f, 0f, 0f), Quaternion.Euler(0f, 0f, 90f), this.transform);
        trunk.transform.localScale = new Vector3(1.2f, 0.3f, 0.28f);
        trunk.transform.localPosition = Vector3.zero;

        // The random branch below overwrites this, so the shrink is always measured from the depth
        // actually used.
        startingIterationNum = iterationNum;

        if (customIterationNum)
        {
            // The first node starts half a unit above the trunk, with angle 90, which points
            // straight up in the x-y plane.
            BuildTree(new Vector3(trunk.transform.position.x, trunk.transform.position.y + 0.5f, trunk.transform.position.z), 90, iterationNum);
        }
        else
        {
            //random iterations every time
            // Next(0, 2) excludes the upper bound, so the random depth is 0 or 1.
            int randomIterationNum = random.Next(0, 2);
            startingIterationNum = randomIterationNum;
            BuildTree(new Vector3(trunk.transform.position.x, trunk.transform.position.y + 0.5f, trunk.transform.position.z), 90, randomIterationNum);
        }
    }

    private void BuildTree(Vector3 pivotPoint, float angle, int iterationNum)
    {
        // A 0.2-scale piece placed at the pivot; later offsets are measured from its position.
        GameObject parent = Instantiate(treeBranch, new Vector3(pivotPoint.x, pivotPoint.y, pivotPoint.z), Quaternion.Euler(0f, 0f, 0f), this.transform);
        parent.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);

        // Next excludes its upper bound, so an incoming 90 gives 110 to 159.
        float newAngle = angle + random.Next(20, 70);
        // The root level has length 1; one level down, with a starting depth of 1, it has 1 - 0.2
        // = 0.8.
        float newLength = 1f - (0.2f * (startingIterationNum - iterationNum));

        //**branch I**
        float x = (newLength / 2) * Mathf.Cos(Mathf.Deg2Rad * newAngle);
        float y = (newLength / 2) * Mathf.Sin(Mathf.Deg2Rad * newAngle);

        // The 0.05 offsets shift the piece slightly right, down and toward negative z.
        GameObject middle = Instantiate(treeBranch, new Vector3(parent.transform.position.x + x + 0.05f, parent.transform.position.y + y - 0.05f, pivotPoint.z - 0.05f), Quaternion.Euler(0f, 0f, 0f), this.transform);
        middle.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);

        // The branch is rotated by newAngle around z, and its x scale is cut by 0.2 per level
        // below the root. That x scale is then used as the branch length to place an end piece
        // measured from the pivot piece.
        GameObject childI = Instantiate(treeBranch, middle.transform.position, Quaternion.Euler(0f, 0f, newAngle), this.transform);
        childI.transform.localScale = new Vector3(childI.transform.localScale.x - (0.2f * (startingIterationNum - iterationNum)), childI.transform.localScale.y, childI.transform.localScale.z);
        x = childI.transform.localScale.x * Mathf.Cos(Mathf.Deg2Rad * newAngle);
        y = childI.transform.localScale.x * Mathf.Sin(Mathf.Deg2Rad * newAngle);

        GameObject childI_1 = Instantiate(treeBranch, new Vector3(parent.transform.position.x + x + 0.1f, parent.transform.position.y + y - 0.1f, pivotPoint.z - 0.05f), Quaternion.Euler(0f, 0f, 0f), this.transform);
        childI_1.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);


        //**branch II**
        newAngle = angle - random.Next(20, 70);

        x = (newLength / 2) * Mathf.Cos(Mathf.Deg2Rad * newAngle);
        y = (newLength / 2) * Mathf.Sin(Mathf.Deg2Rad * newAngle);

        GameObject middle1 = Instantiate(treeBranch, new Vector3(parent.transform.position.x + x + 0.05f, parent.transform.position.y + y - 0.05f, pivotPoint.z - 0.05f), Quaternion.Euler(0f, 0f, 0f), this.transform);
        middle1.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);

        GameObject childII = Instantiate(treeBranch, middle1.transform.position, Quaternion.Euler(0f, 0f, newAngle), this.transform);
        childII.transform.localScale = new Vector3(childII.transform.localScale.x - (0.2f * (startingIterationNum - iterationNum)), childII.transform.localScale.y, childII.transform.localScale.z);
        x = childII.transform.localScale.x * Mathf.Cos(Mathf.Deg2Rad * newAngle);
        y = childII.transform.localScale.x * Mathf.Sin(Mathf.Deg2Rad * newAngle);

        GameObject childII_1 = Instantiate(treeBranch, new Vector3(parent.transform.position.x + x + 0.1f, parent.transform.position.y + y - 0.1f, pivotPoint.z - 0.05f), Quaternion.Euler(0f, 0f, 0f), this.transform);
        childII_1.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);

        // Each call at depth n makes two calls at n-1, so depth n produces 2^(n+1) leaf tops from
        // 2^(n+1) - 1 calls; e.g. depth 1 gives 4 tops.
        if (iterationNum > 0)
        {
            //**recursion**
            BuildTree(childI_1.transform.position, childI.transform.localEulerAngles.z, iterationNum - 1);
            BuildTree(childII_1.transform.position, childII.transform.localEulerAngles.z, iterationNum - 1);
        }
        else
        {
            //**change branch with leaf/ edge branches**
            GameObject topI = Instantiate(treeTop, new Vector3(childI_1.transform.position.x, childI_1.transform.position.y + 0.1f, childI_1.transform.position.z - 0.1f), childI.transform.localRotation, this.transform);
            topI.transform.localScale = new Vector3(0.4f, 0.2f, 0.2f);

            GameObject topII = Instantiate(treeTop, new Vector3(childII_1.transform.position.x, childII_1.transform.position.y + 0.1f, childII_1.transform.position.z - 0.1f), childII.transform.localRotation, this.transform);
            topII.transform.localScale = new Vector3(0.4f, 0.2f, 0.2f);
        }
    }
}
