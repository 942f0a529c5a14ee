using System;
using System.Data;

namespace Dynamsoft.ITA.Framework
{
    /// <summary>
    /// Specifies DbParameter.<br/>
    /// </summary>
    /// <version>1.0.0.0</version>
    public struct DbParameter
    {
        /// <summary>
        /// the parameter name.
        /// </summary>
        private string paramName;

        /// <summary>
        /// the parameter type.
        /// </summary>
        private DBTYPE paramType;

        /// <summary>
        /// the parameter length.
        /// </summary>
        private int length;

        /// <summary>
        /// the parameter direction.
        /// </summary>
        private ParameterDirection direction;

        /// <summary>
        /// the parameter value.
        /// </summary>
        private object paramValue;

        /// <summary>
        /// Gets the parameter name.
        /// </summary>
        public string GetParamName()
        {
            return this.paramName;
        }

        /// <summary>
        /// Sets the parameter name.
        /// </summary>
        public void SetParamName(string paramName)
        {
            this.paramName = paramName;
        }

        /// <summary>
        /// Gets the parameter type.
        /// </summary>
        public DBTYPE GetParamType()
        {
            return this.paramType;
        }

        /// <summary>
        /// Sets the parameter type.
        /// </summary>
        public void SetParamType(DBTYPE paramType)
        {
            this.paramType = paramType;
        }

        /// <summary>
        /// Gets the parameter length.
        /// </summary>
        public int GetLength()
        {
            return this.length;
        }

        /// <summary>
        /// Sets the parameter length.
        /// </summary>
        public void SetLength(int length)
        {
            this.length = length;
        }

        /// <summary>
        /// Gets the parameter direction.
        /// </summary>
        public ParameterDirection GetDirection()
        {
            return this.direction;
        }

        /// <summary>
        /// Sets the parameter direction.
        /// </summary>
        public void SetDirection(ParameterDirection direction)
        {
            this.direction = direction;
        }

        /// <summary>
        /// Gets the parameter value.
        /// </summary>
        public object GetParamValue()
        {
            return this.paramValue;
        }

        /// <summary>
        /// Sets the parameter value.
        /// </summary>
        public void SetParamValue(object paramValue)
        {
            this.paramValue = paramValue;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="paramName">parameter name</param>
        /// <param name="paramType">parameter type</param>
        /// <param name="length">parameter length</param>
        /// <param name="direction">input or output</param>
        /// <param name="paramValue">parameter value</param>
        public DbParameter(string paramName, DBTYPE paramType, int length, ParameterDirection direction, object paramValue)
        {
            this.paramName = paramName;
            this.paramType = paramType;
            this.length = length;
            this.direction = direction;
            this.paramValue = paramValue;
            // For large text and binary types the length is forced to 0 so the value's own size is
            // used.
            if (direction == ParameterDirection.Input || direction == ParameterDirection.InputOutput)
            {
                if (paramType == DBTYPE.NText || paramType == DBTYPE.Text || paramType == DBTYPE.Image)
                {
                    this.length = 0;
                    return;
                }
            }
            else
            {
                // Output and return parameters never carry a value in.
                this.paramValue = null;
            }

        }

        /// <summary>
        /// Overload constructor.
        /// </summary>
        /// <param name="paramName">parameter name</param>
        /// <param name="paramType">parameter type</param>
        /// <param name="length">parameter length</param>
        /// <param name="paramValue">parameter value</param>
        public DbParameter(string paramName, DBTYPE paramType, int length, object paramValue)
            : this(paramName, paramType, length, ParameterDirection.Input, paramValue)
        {
        }

        /// <summary>
        /// Overload constructor.
        /// </summary>
        /// <param name="paramName">parameter name</param>
        public DbParameter(string paramName)
            : this(paramName, DBTYPE.NVarChar, 0, ParameterDirection.Input, null)
        {
        }

        /// <summary>
        /// Length 0 leaves the NVarChar size unspecified.
        /// </summary>
        public DbParameter(string paramName, string paramValue)
            : this(paramName, DBTYPE.NVarChar, 0, ParameterDirection.Input, paramValue)
        {
        }

        public DbParameter(string paramName, int Length, string paramValue)
            : this(paramName, DBTYPE.NVarChar, Length, ParameterDirection.Input, paramValue)
        {
        }

        /// <summary>
        /// 4 is the byte size of an Int.
        /// </summary>
        public DbParameter(string paramName, int paramValue)
            : this(paramName, DBTYPE.Int, 4, ParameterDirection.Input, paramValue)
        {
        }

        /// <summary>
        /// 8 is the byte size of a BigInt.
        /// </summary>
        public DbParameter(string paramName, long paramValue)
            : this(paramName, DBTYPE.BigInt, 8, ParameterDirection.Input, paramValue)
        {
        }

        /// <summary>
        /// 1 byte for a Boolean.
        /// </summary>
        public DbParameter(string paramName, bool paramValue)
            : this(paramName, DBTYPE.Boolean, 1, ParameterDirection.Input, paramValue)
        {
        }

        /// <summary>
        /// 8 bytes for a DateTime.
        /// </summary>
        public DbParameter(string paramName, DateTime paramValue)
            : this(paramName, DBTYPE.DateTime, 8, ParameterDirection.Input, paramValue)
        {
        }
    }
}
