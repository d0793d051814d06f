// The host's scene tools: what Unity's scene files and inspector give, done in code (objects, serialized fields).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CALLENEX.UI;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    public static class SceneKit
    {
        /// <summary>
        /// DeclaredOnly is added as Wire, Set and Get walk the base types, since a derived type's
        /// GetFields does not return its bases' private fields.
        /// </summary>
        private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// A UI object gets its RectTransform at creation; parenting with worldPositionStays false
        /// leaves it at the parent's origin with unit scale.
        /// </summary>
        public static GameObject Go(string name, Transform parent = null, bool isUI = false)
        {
            var go = isUI ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// A child object holding T, its unset component and object references filled with new children, as a
        /// designer would assign them in the inspector.
        /// </summary>
        public static T Add<T>(Transform parent, string name) where T : Component
        {
            // Children of a RectTransform are made UI objects too; a null parent gives a root
            // object.
            var go = Go(name, parent, parent != null && parent is RectTransform);
            return (T)Wire(go.AddComponent(typeof(T)));
        }

        /// <summary>
        /// Walks from the component's class up its bases while they sit in GameManager's assembly,
        /// so Unity and library base classes are skipped. Component fields take a matching
        /// component already on the object, or a new child wired with depth one lower. With the
        /// default 3, objects three child levels down keep their component fields empty.
        /// </summary>
        public static Component Wire(Component component, int depth = 3)
        {
            for (var type = component.GetType(); type != null && type.Assembly == typeof(GameManager).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(FIELDS | BindingFlags.DeclaredOnly))
                {
                    // Unity's null check makes a destroyed object count as unset, while live
                    // values, such as ones given earlier by Set, are kept.
                    if (!IsSerialized(field) || field.GetValue(component) is Object existing && existing != null) continue;

                    var fieldType = field.FieldType;
                    var isUI = component.transform is RectTransform;
                    if (fieldType == typeof(GameObject))
                        field.SetValue(component, Go(Name(field), component.transform, isUI));
                    else if (fieldType == typeof(Transform) || fieldType == typeof(RectTransform))
                        field.SetValue(component, Go(Name(field), component.transform, isUI || fieldType == typeof(RectTransform)).transform);
                    else if (LocalizedTexts.TryGetValue((type, field.Name), out var textName))
                    {
                        var textField = type.GetField(textName, FIELDS);
                        if (!(textField.GetValue(component) is Component text) || text == null)
                            textField.SetValue(component, text = Child(component.transform, Name(textField), textField.FieldType, isUI));
                        field.SetValue(component, text.gameObject.AddComponent<Localize>());
                    }
                    else if (typeof(Component).IsAssignableFrom(fieldType) && !fieldType.IsAbstract && depth > 0)
                        field.SetValue(component, component.GetComponent(fieldType) ?? Wire(Child(component.transform, Name(field), fieldType, isUI), depth - 1));
                }
            }
            return component;
        }

        /// <summary>
        /// The Localize fields that sit, in Unity's prefabs, on a text of their own component, with that text's field.
        /// </summary>
        private static readonly Dictionary<(Type, string), string> LocalizedTexts = new Dictionary<(Type, string), string>
        {
            // Keys name the class that declares the Localize field, since Wire looks them up with
            // each class of the hierarchy; the text field must be found on that same class.
            [(typeof(UIStuffShort), "_stuffTextLocalized")] = "_stuffText",
            [(typeof(UIStuffRow), "_stuffTextLocalized")] = "_stuffText",
            [(typeof(UIBuildMenuButton), "_localize")] = "_titleText",
            [(typeof(UIBuildMenuChainButton), "_localize")] = "_label",
            [(typeof(BasePin), "_pinTitleLocalized")] = "_pinTitleTMP",
            [(typeof(LinkFollower), "_followerTextLocalized")] = "_followerText",
            [(typeof(LinkView), "_costTextLocalize")] = "_costText",
        };

        /// <summary>
        /// Texts carry a RectTransform, and a Localize sits on the text it localizes, as in Unity's prefabs.
        /// </summary>
        private static Component Child(Transform parent, string name, Type type, bool isUI)
        {
            // Texts, graphics and Localize children get a RectTransform even under a non-UI
            // parent.
            var isText = typeof(TMP_Text).IsAssignableFrom(type) || typeof(Graphic).IsAssignableFrom(type) || type == typeof(Localize);
            var go = Go(name, parent, isUI || isText);
            // A Localize needs a text beside it: the UI kind under a UI parent, the world-space
            // TextMeshPro otherwise.
            if (type == typeof(Localize)) go.AddComponent(isUI ? typeof(TextMeshProUGUI) : typeof(TextMeshPro));
            return go.AddComponent(type);
        }

        /// <summary>
        /// The first class, starting from the object's own, that declares the name or its
        /// auto-property backing field wins. A non-string enumerable whose type differs from the
        /// field's is copied into a new instance of the field type, so an array given for a
        /// List&lt;T&gt; field becomes that List. No match throws MissingFieldException.
        /// </summary>
        public static void Set(object target, string name, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, FIELDS | BindingFlags.DeclaredOnly) ??
                            type.GetField($"<{name}>k__BackingField", FIELDS | BindingFlags.DeclaredOnly);
                if (field == null) continue;
                if (value is IEnumerable items && !(value is string) && field.FieldType != value.GetType())
                {
                    var list = (IList)Activator.CreateInstance(field.FieldType);
                    foreach (var item in items) list.Add(item);
                    value = list;
                }
                field.SetValue(target, value);
                return;
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>
        /// Fields are found as in Set; the cast throws when T does not fit the stored value, and a
        /// value type must be asked for as its exact type.
        /// </summary>
        public static T Get<T>(object target, string name)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, FIELDS | BindingFlags.DeclaredOnly) ??
                            type.GetField($"<{name}>k__BackingField", FIELDS | BindingFlags.DeclaredOnly);
                if (field != null) return (T)field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>
        /// Like Unity's field rule: instance, not readonly, not NonSerialized, and public or marked
        /// SerializeField, which also covers backing fields marked field: SerializeField.
        /// </summary>
        private static bool IsSerialized(FieldInfo field) =>
            !field.IsStatic && !field.IsInitOnly && !field.IsNotSerialized &&
            (field.IsPublic || field.GetCustomAttributes(typeof(SerializeField), true).Any());

        /// <summary>
        /// Strips leading underscores and backing-field marks: _stuffText gives stuffText, and
        /// &lt;Title&gt;k__BackingField gives Title.
        /// </summary>
        private static string Name(FieldInfo field) => field.Name.TrimStart('_').Replace("<", "").Replace(">k__BackingField", "");
    }
}
