using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Represent container for dynamic-updated UI elements.
/// </summary>
public static class CollectionInstantiate
{
    /// <summary>
    /// Clones are parented next to the template and named with its name plus the index.
    /// </summary>
    private static Transform[] Generate(GameObject prefab, int count)
    {
        var children = new Transform[count];

        for (var index = 0; index < count; index++)
        {
            var child = UnityEngine.Object.Instantiate(prefab, prefab.transform.parent);
            child.name = $"{prefab.name}_{index}";
            
            if (!child.gameObject.activeInHierarchy) child.gameObject.SetActive(true); // Cause after instantiate child will be disabled

            children[index] = child.transform;
        }

        return children;
    }

    /// <summary>
    /// Generate/Update elements based on source model and connector. Return array of installed components
    /// </summary>
    /// <param name="container">Container for dynamic content</param>
    /// <param name="sourceModels">Source model to bind</param>
    /// <param name="connector">Binding method</param>
    /// <typeparam name="TM">Model of dynamic component</typeparam>
    /// <typeparam name="TV">View of dynamic component</typeparam>
    /// <returns></returns>
    public static TV[] Update<TM, TV>(Transform container, IEnumerable<TM> sourceModels,
        Action<TM, TV> connector = null) where TV : Component
    {
        var childCount = container.childCount;
        // The first child serves as the template for clones, so at least one child is required.
        if (childCount == 0) throw new ArgumentException("Container " + container.name + " is empty. Need at least one child element.");

        var children = container.transform.Cast<Transform>().ToList();
        var models   = sourceModels.ToArray();
        var views    = new TV[models.Length];

        if (childCount < models.Length)
        {
            // Only the shortfall is cloned. For example, 2 children and 5 models create 3 clones
            // named _0 to _2.
            var instantiatedChildren = Generate(children[0].gameObject, models.Length - childCount);
            children.AddRange(instantiatedChildren);
        }
        else
        {
            // Surplus children are deactivated rather than destroyed so they can be reused on a
            // later call.
            for (var i = models.Length; i < childCount; i++) children[i].gameObject.SetActive(false);
        }

        for (var i = 0; i < models.Length; i++)
        {
            // Each child must carry a TV component.
            views[i] = children[i].GetComponent<TV>();

            if (!views[i].gameObject.activeInHierarchy)
                views[i].gameObject.SetActive(true); // Cause after instantiate child will be disabled

            connector?.Invoke(models[i], views[i]);
        }

        return views;
    }
}
