/*
 * Bends a TextMeshPro label along a spline on each render while enabled. Each visible glyph is
 * moved so its baseline middle is at the origin. It is then placed and turned at the spline point
 * found by subtracting the glyph's offset, divided by the link length, from the follower's
 * percent. Every glyph also gets an alpha that fades within 2 units of either end of the link.
 * UpdateLength must supply the link length before use, since it scales both the placement and the
 * fade.
 */
using Dreamteck.Splines;
using TMPro;
using UnityEngine;

public class TextAlongSpline : MonoBehaviour
{
    [SerializeField] private SplineComputer _splineComputer;
    [SerializeField] private SplineFollower _splineFollower;
    [SerializeField] private TMP_Text _textComponent;

    private bool _isUpdateEnabled = false;
    private float _linkLength;

    private const float HORIZONTAL_OFFSET = 0.3f;
    private const float VERTICAL_OFFSET = 0.2f;

    public void EnableUpdate(bool isEnabled)
    {
        _isUpdateEnabled = isEnabled;
    }

    public void UpdateLength(float length)
    {
        _linkLength = length;
    }

    private void OnWillRenderObject()
    {
        if (_isUpdateEnabled == false) return;

        // Regenerates the text mesh so this frame bends fresh glyphs rather than last frame's
        // moved vertices.
        _textComponent.ForceMeshUpdate();

        var textInfo = _textComponent.textInfo;
        
        var charCount = textInfo.characterCount;
        if (charCount == 0)
            return;

        float minX = _textComponent.bounds.min.x;
        float maxX = _textComponent.bounds.max.x;

        // Follower position in length units. It drives the fade: on a 10-unit link at percent 0.05
        // it is 0.5, giving startFade 0.25 and endFade 1.
        float linearSplinePos = (float) _splineFollower.result.percent * _linkLength;
        float startFade = Mathf.Clamp(linearSplinePos, 0, 2) / 2;
        float endFade = Mathf.Clamp(_linkLength - linearSplinePos, 0, 2) / 2;

        for (var charIdx = 0; charIdx < charCount; charIdx++)
        {
            if (!textInfo.characterInfo[charIdx].isVisible) continue;

            var vertexIndex = textInfo.characterInfo[charIdx].vertexIndex;
            var materialIndex = textInfo.characterInfo[charIdx].materialReferenceIndex;

            Vector3[] sourceVertices = textInfo.meshInfo[materialIndex].vertices;
            Color32[] vertexColorsBuffer = textInfo.meshInfo[materialIndex].colors32;

            // Averages the x of the bottom-left and top-right corners to find the glyph's
            // horizontal middle on its baseline.
            var charMidBaselinePos =
                new Vector2(
                    (sourceVertices[vertexIndex].x + sourceVertices[vertexIndex + 2].x) / 2,
                    textInfo.characterInfo[charIdx].baseLine);

            // Moves the quad so the rotation built below pivots around the baseline middle.
            sourceVertices[vertexIndex + 0] += -charMidBaselinePos;
            sourceVertices[vertexIndex + 1] += -charMidBaselinePos;
            sourceVertices[vertexIndex + 2] += -charMidBaselinePos;
            sourceVertices[vertexIndex + 3] += -charMidBaselinePos;

            float zeroToOnePos = (charMidBaselinePos.x - minX) / (maxX - minX);
            Matrix4x4 matrix = ComputeTransformationMatrix(charMidBaselinePos, zeroToOnePos, textInfo, charIdx);

            sourceVertices[vertexIndex + 0] = matrix.MultiplyPoint3x4(sourceVertices[vertexIndex + 0]);
            sourceVertices[vertexIndex + 1] = matrix.MultiplyPoint3x4(sourceVertices[vertexIndex + 1]);
            sourceVertices[vertexIndex + 2] = matrix.MultiplyPoint3x4(sourceVertices[vertexIndex + 2]);
            sourceVertices[vertexIndex + 3] = matrix.MultiplyPoint3x4(sourceVertices[vertexIndex + 3]);

            var color = (Color32)_textComponent.color;
            // Continuing the example above, 0.25 × 1 × 255 gives alpha 63. All four corners share
            // the text's RGB and this alpha.
            color.a = (byte)((startFade * endFade) * 255f);
            vertexColorsBuffer[vertexIndex + 0] = color;
            vertexColorsBuffer[vertexIndex + 1] = color;
            vertexColorsBuffer[vertexIndex + 2] = color;
            vertexColorsBuffer[vertexIndex + 3] = color;
        }

        // Pushes the edited vertices and colors back into the rendered mesh.
        _textComponent.UpdateVertexData();
    }

    private Matrix4x4 ComputeTransformationMatrix(Vector3 charMidBaselinePos, float zeroToOnePos, TMP_TextInfo textInfo, int charIdx)
    {
        // Converts the glyph's x offset to spline percent; a glyph 0.7 left on a 10 long link sits
        // 0.1 nearer the spline start.
        var distanceToSplineStart = (-charMidBaselinePos.x + HORIZONTAL_OFFSET) / (_linkLength);

        // Clamping below keeps glyphs that fall past either end of the spline at the endpoint
        // instead of extrapolating.
        var percentThroughSpline = (float) _splineFollower.result.percent - distanceToSplineStart;

        var localPosOnSpline = _splineComputer.Evaluate(Mathf.Clamp01(percentThroughSpline));

        // A fixed Euler turn is applied on top of the sample's rotation to orient the glyph quad.
        var rotation = localPosOnSpline.rotation * Quaternion.Euler(-90, 90, 180);

        // Shifts the sample point by VERTICAL_OFFSET along its right axis and converts it to this
        // object's local space. The Vector2 cast drops z.
        var interpolatedPosition =
            (Vector2)transform.InverseTransformPoint(localPosOnSpline.position - (-localPosOnSpline.right * VERTICAL_OFFSET));

        return Matrix4x4.TRS(interpolatedPosition, rotation, Vector3.one);
    }
}
