/*
 * Shapes a sprite-shape spline into a circle with a construction's influence radius, tints it by
 * the construction's resource zone, and animates a border material on highlight. Init must run
 * before Highlight, because it caches the border material and its original colour.
 */
using Tokyo;
using UnityEngine;
using UnityEngine.U2D;

public class InfluenceDiameterController : MonoBehaviour
{
    [SerializeField] private SpriteShapeRenderer _sr;
    [SerializeField] private SpriteShapeController _sh;
    
    private Material _cachedBorderMaterial;
    private Color _cachedBorderColor;
    
    private const string BORDER_MATERIAL_COLOR_SHADER_PROPERTY_NAME = "_DottedColor";
    private const string BORDER_MATERIAL_THICKNESS_SHADER_PROPERTY_NAME = "_Thickness";
    private const string BORDER_MATERIAL_WIDTH_SHADER_PROPERTY_NAME = "_Width";
    
    private TokyoLerp _animationLerp;
    private bool _isHighlighted;

    public void Init(ConstructionData constructionConfig)
    {
        CreateRadius(constructionConfig.InfluenceRadius);

        // The border is the second material. With a single material nothing is cached, and
        // Highlight then does nothing.
        if (_sr.materials.Length > 1)
        {
            _cachedBorderMaterial = _sr.materials[1];
            _cachedBorderColor = _cachedBorderMaterial.GetColor(BORDER_MATERIAL_COLOR_SHADER_PROPERTY_NAME);
        }
    
        ResourceZoneDataSO zoneConfig = constructionConfig.SourceResourceZone;
        
        if (zoneConfig != null)
        {
            _sr.color = zoneConfig.InfluenceDiameterColor;
        }
    }
    
    private void CreateRadius(float radius)
    {
        var pointCount = _sh.spline.GetPointCount();
        // 0.5522848 is the cubic Bézier quarter-circle handle factor, and dividing by pointCount /
        // 4 scales it to each point's arc. Example: 8 points at radius 3 give handles of about
        // 0.83 and an angle step of π/4.
        var cornerDistance = 0.5522848f / (pointCount / 4f) * radius;
        var deltaAngle = Mathf.PI * 2 / pointCount;

        Vector2 v0 = new Vector2(Mathf.Cos(deltaAngle), Mathf.Sin(deltaAngle));
        Vector2 v = new Vector2(1, 0);
        
        for (int i = 0; i < pointCount; ++i)
        {
            // Rotates v by deltaAngle before use, so the first point sits at deltaAngle and the
            // last returns to (1, 0).
            v = new Vector2(v0.x * v.x - v0.y * v.y, v0.x * v.y + v0.y * v.x);
        
            _sh.spline.SetPosition(i, v * radius);
            _sh.spline.SetLeftTangent(i, -Vector2.Perpendicular(v) * cornerDistance);
            _sh.spline.SetRightTangent(i, Vector2.Perpendicular(v) * cornerDistance);
        }
    }

    public void Highlight(bool isHighlighted)
    {
        if (_cachedBorderMaterial == null)
        {
            return;
        }
        
        // Repeated calls with the same state do not restart the animation.
        if (_isHighlighted == isHighlighted)
        {
            return;
        }

        SetHighlight(isHighlighted);

        _isHighlighted = isHighlighted;
    }

    private void SetHighlight(bool isHighlighted)
    {
        Color targetColor = _cachedBorderMaterial.GetColor(BORDER_MATERIAL_COLOR_SHADER_PROPERTY_NAME);
        
        // Stops any running animation so that two lerps never write the material at the same time.
        _animationLerp?.Stop();
        _animationLerp = isHighlighted ? new TokyoLerp(0, 1, 0.3f) : new TokyoLerp(1, 0, 0.3f);

        _animationLerp.OnLerpUpdate += lrp =>
        {
            // Blends from the cached original colour toward the negative colour and the alpha
            // toward 0.5. Thickness moves from 0.2 to 0.25 and width from 0.65 to 2 as the value
            // goes from 0 to 1.
            targetColor = Color.Lerp(_cachedBorderColor, ColorHelper.NegativeNodeColor, lrp.Value);
            targetColor.a = Mathf.Lerp(_cachedBorderColor.a, 0.5f, lrp.Value);

            _cachedBorderMaterial.SetColor(BORDER_MATERIAL_COLOR_SHADER_PROPERTY_NAME, targetColor);
            _cachedBorderMaterial.SetFloat(BORDER_MATERIAL_THICKNESS_SHADER_PROPERTY_NAME, Mathf.Lerp(0.2f, 0.25f, lrp.Value));
            _cachedBorderMaterial.SetFloat(BORDER_MATERIAL_WIDTH_SHADER_PROPERTY_NAME, Mathf.Lerp(0.65f, 2f, lrp.Value));
        };
    }
}
