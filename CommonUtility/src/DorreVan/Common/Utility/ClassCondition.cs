using System;
using System.Xml.Serialization;
using System.Reflection;
using System.IO;
using System.Xml;

namespace DorreVan.Common.Utility
{
    /// <summary>
    /// This class is supposed as a member of HPECConditions for HPEC use flag
    /// Created by ConditionsProcessor
    /// </summary>
    [Serializable()]
    public class ClassCondition
    {
        /// <summary>
        /// Default constructor for serialization of ClassCondition
        /// </summary>
        public ClassCondition()
        {
            m_IsStaticMethod = false;
        }
        /// <summary>
        /// Get/Set m_Id
        /// The Id of this ClassCondition
        /// Parsed from Xml node id
        /// </summary>
        [XmlAttribute(Namespace = "http://components.vendor.example/feeds/ww/ns/SWComponent.htm")]
        public string ConditionKey
        {
            get {
                return m_Id;
            }
            set {
                m_Id = value; 
            }
        }
        /// <summary>
        /// Get/Set m_ConditionParam
        /// The parameter string collection
        /// Parsed from Xml node conditionParam
        /// </summary>
        [XmlArray(Namespace = "http://components.vendor.example/feeds/ww/ns/SWComponent.htm")]
        public object[] ConditionParam
        {
            get
            {
                return m_ConditionParam;
            }
            set
            {
                m_ConditionParam = value;
            }
        }
        /// <summary>
        /// Get/Set m_ClassName
        /// The Class Name of this Class Condition
        /// Parsed from Xml node className
        /// </summary>
        public string ClassName
        {
            get
            {
                return m_ClassName;
            }
            set
            {
                m_ClassName = value;
            }
        }
        /// <summary>
        /// Get/Set ConditionProcessor
        /// The instance of ConditionsProcessor, assigned by ConditionsProcessor
        /// </summary>
        internal ConditionsProcessor ConditionProcessor
        {
            get
            {
                return conditionProcessor;
            }
            set
            {
                conditionProcessor = value;
            }
        }
        /// <summary>
        /// Get/Set m_MethodName
        /// The Method name of MethodName that to be executed
        /// Parsed from Xml node methodName
        /// </summary>
        public string MethodName
        {
            get
            {
                return m_MethodName;
            }
            set
            {
                m_MethodName = value;
            }
        }
        /// <summary>
        /// Get/Set IsStaticMethod 
        /// Set if the defined MethodName is static
        /// Parsed from Xml node IsStaticMethod
        /// </summary>
        public bool IsStaticMethod
        {
            get
            {

                return m_IsStaticMethod;

            }
            set
            {

                m_IsStaticMethod = value;
            }
        }
        /// <summary>
        /// Get/Set the FileName of the Assembly
        /// </summary>
        public string AssemblyFileName
        {
            get
            {
                return m_AssemblyFileName;
            }
            set
            {
                m_AssemblyFileName = value;
            }
        }
        /// <summary>
        /// Execute this ClassCondition
        /// </summary>
        /// <returns></returns>
        public string Execute()
        {
            object obj = null;
            object iRetVal = string.Empty;
            Assembly oAsms;
            Type objType;
            object[] parameters = null;
            try
            {
                string assemblyFilePath = System.Environment.ExpandEnvironmentVariables(AssemblyFileName ?? string.Empty);
                if (conditionProcessor != null)
                {
                    conditionProcessor.AddLogRecord("Execute() " + assemblyFilePath);
                }
                try
                {
                    // if the assembly path is specified and the file exists
                    if (File.Exists(assemblyFilePath))
                    {
                        oAsms = Assembly.LoadFrom(assemblyFilePath);
                        objType = oAsms.GetType(ClassName);
                    }
                    // if the assembly path is not specified
                    else
                    {
                        objType = Type.GetType(ClassName);
                    }
                }
                catch (Exception ex)
                {
                    if (conditionProcessor != null)
                    {
                        conditionProcessor.AddLogRecord(ex.StackTrace);
                    }
                    objType = Type.GetType(ClassName);
                }

                if (!IsStaticMethod)
                {
                    obj = Activator.CreateInstance(objType);
                }

                // check if there are any condition parameters
                if (m_ConditionParam!=null)
                {
                    int len = m_ConditionParam.Length;
                    parameters = new object[len];
                    for (int countOfParameters = 0; countOfParameters < len; countOfParameters++)
                    {
                        object[] innerTextArray = (object[])m_ConditionParam[countOfParameters];
                        // The parameter's nodes: its xsi:type attribute and its text (the reader may
                        // add namespace declarations among them).
                        XmlAttribute attrb = Array.Find(innerTextArray, node => node is XmlAttribute && ((XmlAttribute)node).LocalName == "type") as XmlAttribute;
                        XmlText innerText = Array.Find(innerTextArray, node => node is XmlText) as XmlText;
                        if (attrb.Value.ToString().Equals("xs:string", StringComparison.OrdinalIgnoreCase))
                        {
                            parameters[countOfParameters] = innerText.Value.ToString();
                        }
                        else if (attrb.Value.ToString().Equals("xs:int", StringComparison.OrdinalIgnoreCase))
                        {
                            parameters[countOfParameters] = int.Parse(innerText.Value.ToString());
                        }
                        else if (attrb.Value.ToString().Equals("xs:long", StringComparison.OrdinalIgnoreCase))
                        {
                            parameters[countOfParameters] = long.Parse(innerText.Value.ToString());
                        }
                        else
                        {
                            parameters[countOfParameters] = innerText.Value.ToString();
                        }

                        if (parameters[countOfParameters].GetType() == typeof(string))
                        {
                            string tempParameters = (string)parameters[countOfParameters];
                            parameters[countOfParameters] = System.Environment.ExpandEnvironmentVariables(tempParameters);
                        }
                    }
                    if (conditionProcessor != null)
                    {
                        string param = string.Empty;
                        if (parameters.Length > 0)
                        {
                            param = parameters[0].ToString();
                        }
                        conditionProcessor.AddLogRecord("Excute() " + MethodName + " " + param);
                    }
                }

                iRetVal = objType.InvokeMember(MethodName, BindingFlags.InvokeMethod, null, obj, parameters);
                //result should not be null at this point
                if (iRetVal == null)
                {
                    iRetVal = string.Empty;
                }

            }
            catch (Exception ex)
            {
                if (conditionProcessor != null)
                {
                    string param = string.Empty;
                    if (ConditionParam != null && ConditionParam.Length > 0)
                    {
                       param = ConditionParam[0].ToString();
                    }
                    else
                    {
                        param = "parameters are null";
                    }
                    conditionProcessor.AddLogRecord(ex, param);
                }
            }
            return iRetVal.ToString();
        }
        
        #region Private Member
        /// <summary>
        /// The id of this Condition
        /// </summary>
        private string m_Id;
        /// <summary>
        /// The string collection of this Condition parameter
        /// </summary>
        private object[] m_ConditionParam;
        /// <summary>
        /// The Class Name of this Condition
        /// </summary>
        private string m_ClassName;
        /// <summary>
        /// The ConditionsProcessor that created this ClassCondition
        /// </summary>
        private ConditionsProcessor conditionProcessor;
        /// <summary>
        /// The method name of this Condition
        /// </summary>
        private string m_MethodName;
        /// <summary>
        /// Indicate if the Method is static
        /// </summary>
        private bool m_IsStaticMethod;
        /// <summary>
        /// the assembly file name
        /// </summary>
        private string m_AssemblyFileName;

        #endregion //Private Member
    }

}
