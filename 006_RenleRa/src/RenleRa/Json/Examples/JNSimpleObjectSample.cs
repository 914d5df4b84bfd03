using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace RenleRa.Json.Examples
{
    /// <summary>
    /// simple object serializer  eg:{..}
    /// </summary>
    public class JNSimpleObjectSample
    {
        /// <summary>
        /// example
        /// </summary>
        public void Sample()
        {
            //data
            var sampleObj = new JNSimpleObjectModel
            {
                IntValue = 5,
                FloatValue = 4.98f,
                StringValue = "Simple Object",
                IntList = new List<int> { 4, 7, 25, 34 },
                ObjectType = JNObjectType.BaseClass
            };

            //serializer object
            string jsonStr = JsonConvert.SerializeObject(sampleObj);

            //deserializer object
            JNSimpleObjectModel myObject = JsonConvert.DeserializeObject<JNSimpleObjectModel>(jsonStr);

            //date
            Debug.Log(myObject.IntList.Count);
        }
    }
}
