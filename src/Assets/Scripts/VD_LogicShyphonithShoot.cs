/*
 * Draws the enemy's beam as a quad stretched between two points and fades it out. Show sets full
 * alpha, Hide starts a fade that UpdateState advances by hideSpeed per second until ForceHide
 * turns the renderer off, and ForceHide hides it at once.
 */
using UnityEngine;
using System;

public class VD_LogicShyphonithShoot : VD_Logic {

    public float hideSpeed = 2.0f;
    private float currentAlpha;
    private bool isHiding;
    
    public override void Reset() {
        base.Reset();
        ForceHide();
    }

    public void Show() {
        renderer.enabled = true;
        currentAlpha = 1;
        UpdateAlpha();
        isHiding = false;
    }

    public void Hide() {
        isHiding = true;
    }

    public void ForceHide() {
        renderer.enabled = false;
        currentAlpha = 0;
        UpdateAlpha();
        isHiding = false;
    }

    /// <summary>
    /// Scale x is the distance and scale y the width, placed at the midpoint; for example, p1 (0,0)
    /// and p2 (10,0) give length 10 centred at (5,0,z).
    /// </summary>
    public void SetDimensions(Vector3 p1, Vector3 p2, float width, float z) {
        float distance = Vector3.Distance(p1, p2);
        transform.localScale = new Vector3(distance, width, 1);

        Vector3 center = p1 + p2;
        transform.position = new Vector3(center.x * 0.5f, center.y * 0.5f, z);
        
        Vector3 diff = p1 - p2;
        diff.Normalize();

        // The 180° turn about y mirrors x, hence the negated x in the angle.
        float rotZ = Mathf.Atan2(diff.y, -diff.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 180.0f, rotZ);
    }

    private void UpdateAlpha() {
        Color color = renderer.material.GetColor("_Color");
        renderer.material.SetColor("_Color", new Color(color.r, color.g, color.b, currentAlpha));
    }

    protected override LogicState UpdateState() {
        if (isHiding) {
            // With the default 2.0, alpha goes from 1 to 0 in 0.5 s.
            currentAlpha -= Time.deltaTime * hideSpeed;
            if (currentAlpha <= 0) {
                currentAlpha = 0;
                ForceHide();
            }
            UpdateAlpha();
        }
        return base.UpdateState();
    }
}
