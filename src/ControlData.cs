/*
 * Converts placed controls to and from XML objects. The base class fills type, index and position
 * from the sibling RoboComponent, and subclasses extend a ControlXml subtype with their own
 * settings. Each override creates its own subtype when given null and then calls the base to fill
 * the shared fields. A caller that passes an existing object must pass the matching subtype, or
 * the casts throw. Awake must have run before either method, so that the component references are
 * set.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using UnityEngine;

public class ControlData : MonoBehaviour
{
    public string type;

    protected RoboComponent component;

    protected virtual void Awake()
    {
        component = GetComponent<RoboComponent>();
    }

    public virtual ControlXml CreateControlXml(ControlXml xml = null)
    {
        if (xml == null)
            xml = new ControlXml();
        xml.type = type;
        xml.index = component.index;
        xml.x = component.x;
        xml.y = component.y;
        return xml;
    }

    public virtual void ReadControlXml(ControlXml xml)
    {
        // default implementation is empty
    }
}

public class DriveData : ControlData
{
    public class DriveXml : ControlXml
    {
        [XmlArray(ElementName = "setup"), XmlArrayItem(ElementName = "rotation")]
        public List<MotorController.Rotation> setup = new List<MotorController.Rotation>();
        [XmlAttribute(AttributeName = "reverse")]
        public bool reverse = false;
    }

    MotorSetup setup;

    protected override void Awake()
    {
        base.Awake();
        setup = GetComponent<MotorSetup>();
    }

    public override ControlXml CreateControlXml(ControlXml xml)
    {
        if (xml == null)
            xml = new DriveXml();
        base.CreateControlXml(xml);
        // One rotation is written per motor slot, in slot order, so that ReadControlXml can
        // restore them by index.
        for (int i = 0; i < Module.NumberForType(ModuleType.Motor); ++i)
            ((DriveXml)xml).setup.Add(setup.GetRotation(i));
        ((DriveXml)xml).reverse = setup.reverse;
        return xml;
    }

    public override void ReadControlXml(ControlXml xml)
    {
        base.ReadControlXml(xml);
        // Only as many entries as the XML holds are applied; slots beyond that keep their current
        // rotation.
        for (int i = 0; i < ((DriveXml)xml).setup.Count; ++i)
            setup.SetRotation(i, ((DriveXml)xml).setup[i]);
        setup.reverse = ((DriveXml)xml).reverse;
    }
}

public class MotorData : ControlData
{
    public class MotorXml : ControlXml
    {
        [XmlAttribute(AttributeName = "rotation")]
        public MotorController.Rotation rotation;
    }

    private MotorController controller;

    protected override void Awake()
    {
        base.Awake();
        controller = GetComponent<MotorController>();
    }

    public override ControlXml CreateControlXml(ControlXml xml)
    {
        if (xml == null)
            xml = new MotorXml();
        base.CreateControlXml(xml);
        ((MotorXml)xml).rotation = controller.right ? MotorController.Rotation.Right : MotorController.Rotation.Left;
        return xml;
    }

    public override void ReadControlXml(ControlXml xml)
    {
        base.ReadControlXml(xml);
        controller.right = ((MotorXml)xml).rotation == MotorController.Rotation.Right;
    }
}
