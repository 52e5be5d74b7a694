/*
 * On its first Update, in the editor as well as at runtime, it switches itself off and rebuilds
 * the attached MeshFilter's mesh from fixed data. Vertices 0 to 65 form an outline; vertices 66 to
 * 70 are far points on a 3520 by 2880 rectangle (corners at ±1760, ±1440, plus 0,-1440). Triangles
 * fan from each far point to a run of consecutive outline points, with a bridging triangle between
 * fans. The result covers the area between the outline and the rectangle and leaves the outline's
 * inside open.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MeshCarClip : MonoBehaviour {
    void Update() {
        // Switching off first makes the rebuild happen once per enable instead of every frame.
        enabled = false;
        MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
        Mesh m = meshFilter.mesh;
        Vector3[] vertexs = new Vector3[71];
        vertexs[0] = new Vector3(89, 82, 0);
        vertexs[1] = new Vector3(64, 74, 0);
        vertexs[2] = new Vector3(43, 58, 0);
        vertexs[3] = new Vector3(33, 41, 0);
        vertexs[4] = new Vector3(23, 17, 0);
        vertexs[5] = new Vector3(18, -5, 0);
        vertexs[6] = new Vector3(15, -24, 0);
        vertexs[7] = new Vector3(13, -46, 0);
        vertexs[8] = new Vector3(14, -66, 0);
        vertexs[9] = new Vector3(13, -82, 0);
        vertexs[10] = new Vector3(15, -98, 0);
        vertexs[11] = new Vector3(20, -116, 0);
        vertexs[12] = new Vector3(26, -131, 0);
        vertexs[13] = new Vector3(37, -143, 0);
        vertexs[14] = new Vector3(50, -151, 0);
        vertexs[15] = new Vector3(64, -162, 0);
        vertexs[16] = new Vector3(68, -176, 0);
        vertexs[17] = new Vector3(74, -192, 0);
        vertexs[18] = new Vector3(83, -206, 0);
        vertexs[19] = new Vector3(94, -217, 0);
        vertexs[20] = new Vector3(109, -228, 0);
        vertexs[21] = new Vector3(128, -237, 0);
        vertexs[22] = new Vector3(145, -239, 0);
        vertexs[23] = new Vector3(164, -240, 0);
        vertexs[24] = new Vector3(185, -235, 0);
        vertexs[25] = new Vector3(204, -228, 0);
        vertexs[26] = new Vector3(222, -213, 0);
        vertexs[27] = new Vector3(232, -195, 0);
        vertexs[28] = new Vector3(239, -175, 0);
        vertexs[29] = new Vector3(258, -175, 0);
        vertexs[30] = new Vector3(275, -175, 0);
        vertexs[31] = new Vector3(290, -176, 0);
        vertexs[32] = new Vector3(291, -191, 0);
        vertexs[33] = new Vector3(297, -206, 0);
        vertexs[34] = new Vector3(306, -219, 0);
        vertexs[35] = new Vector3(321, -231, 0);
        vertexs[36] = new Vector3(336, -237, 0);
        vertexs[37] = new Vector3(356, -240, 0);
        vertexs[38] = new Vector3(378, -235, 0);
        vertexs[39] = new Vector3(396, -220, 0);
        vertexs[40] = new Vector3(410, -201, 0);
        vertexs[41] = new Vector3(416, -182, 0);
        vertexs[42] = new Vector3(415, -169, 0);
        vertexs[43] = new Vector3(435, -164, 0);
        vertexs[44] = new Vector3(454, -154, 0);
        vertexs[45] = new Vector3(466, -138, 0);
        vertexs[46] = new Vector3(469, -116, 0);
        vertexs[47] = new Vector3(468, -90, 0);
        vertexs[48] = new Vector3(466, -65, 0);
        vertexs[49] = new Vector3(458, -46, 0);
        vertexs[50] = new Vector3(445, -29, 0);
        vertexs[51] = new Vector3(426, -22, 0);
        vertexs[52] = new Vector3(404, -9, 0);
        vertexs[53] = new Vector3(382, -3, 0);
        vertexs[54] = new Vector3(357, 5, 0);
        vertexs[55] = new Vector3(342, 16, 0);
        vertexs[56] = new Vector3(328, 32, 0);
        vertexs[57] = new Vector3(313, 52, 0);
        vertexs[58] = new Vector3(291, 68, 0);
        vertexs[59] = new Vector3(270, 78, 0);
        vertexs[60] = new Vector3(244, 83, 0);
        vertexs[61] = new Vector3(220, 87, 0);
        vertexs[62] = new Vector3(193, 90, 0);
        vertexs[63] = new Vector3(170, 90, 0);
        vertexs[64] = new Vector3(145, 89, 0);
        vertexs[65] = new Vector3(121, 88, 0);
        vertexs[66] = new Vector3(-1760, 1440, 0);
        vertexs[67] = new Vector3(-1760, -1440, 0);
        vertexs[68] = new Vector3(0, -1440, 0);
        vertexs[69] = new Vector3(1760, -1440, 0);
        vertexs[70] = new Vector3(1760, 1440, 0);

        // 73 triangles' worth of slots (219); the fans and bridges below fill indices 0 to 215.
        int[] triangles = new int[(71 + 2) * 3];
        int index = 0;
        int start = 24;
        int temp = 0;
        temp--;
        // Fan loop pattern: a slot index divisible by 3 gets the hub vertex and advances temp, and
        // the next two slots get temp and temp+1. Here (66,0,1) through (66,7,8) fill slots 0 to
        // 23. The test uses the absolute index, so every fan must begin on a multiple of 3 (0, 27,
        // 78, 123, 153).
        for (int i = index; i < start; i++) {
            if (i % 3 == 0) {
                triangles[i] = 66;
                temp++;
            }
            else {
                triangles[i] = temp;
                if (++i < start) {
                    triangles[i] = temp + 1;
                }
            }
        }
        // Bridge (67,66,7) joins the first two hubs at outline point 7.
        triangles[start] = 67;
        triangles[++start] = 66;
        triangles[++start] = 7;
        index = ++start;
        start += 48;
        // temp drops to 6 so the first increment yields 7. The 48 slots give (67,7,8) through
        // (67,22,23), ending with temp at 22.
        temp--;
        for (int i = index; i < start; i++) {
            if (i % 3 == 0) {
                triangles[i] = 67;
                temp++;
            }
            else {
                triangles[i] = temp;
                if (++i < start) {
                    triangles[i] = temp + 1;
                }
            }
        }
        // temp becomes 23 for the bridge (68,67,23); the following fan of 14 triangles runs
        // (68,23,24) to (68,36,37).
        temp++;
        triangles[start] = 68;
        triangles[++start] = 67;
        triangles[++start] = 23;
        index = ++start;
        start += 42;
        temp--;
        for (int i = index; i < start; i++) {
            if (i % 3 == 0) {
                triangles[i] = 68;
                temp++;
            }
            else {
                triangles[i] = temp;
                if (++i < start) {
                    triangles[i] = temp + 1;
                }
            }
        }
        // Bridge (69,68,37), then 9 triangles (69,37,38) to (69,45,46).
        temp++;
        triangles[start] = 69;
        triangles[++start] = 68;
        triangles[++start] = 37;
        index = ++start;
        start += 27;
        temp--;
        for (int i = index; i < start; i++) {
            if (i % 3 == 0) {
                triangles[i] = 69;
                temp++;
            }
            else {
                triangles[i] = temp;
                if (++i < start) {
                    triangles[i] = temp + 1;
                }
            }
        }
        // Bridge (70,69,46), then 19 triangles (70,46,47) to (70,64,65), filling slots 153 to 209.
        temp++;
        triangles[start] = 70;
        triangles[++start] = 69;
        triangles[++start] = 46;
        index = ++start;
        start += 57;
        temp--;
        for (int i = index; i < start; i++) {
            if (i % 3 == 0) {
                triangles[i] = 70;
                temp++;
            }
            else {
                triangles[i] = temp;
                if (++i < start) {
                    triangles[i] = temp + 1;
                }
            }
        }
        temp++;
        // Closes the ring: (70,65,0) joins the last outline point to the first, and (70,0,66)
        // links the top-right hub back to the top-left one.
        triangles[start] = 70;
        triangles[++start] = 65;
        triangles[++start] = 0;
        triangles[++start] = 70;
        triangles[++start] = 0;
        triangles[++start] = 66;

        m.vertices = vertexs;
        m.triangles = triangles;
    }
}
