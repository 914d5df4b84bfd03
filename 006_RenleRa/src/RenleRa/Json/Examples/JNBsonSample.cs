/*
 * Round-trips a sample JNSimpleObjectModel through BSON. A JsonSerializer writes it through a
 * BsonWriter into a memory stream, and the bytes are logged as Base64. A BsonReader over the same
 * bytes then rebuilds a new object, whose StringValue is logged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

namespace RenleRa.Json.Examples
{
    /// <summary>
    /// simple object serializer  eg:{..}
    /// </summary>
    public class JNBsonSample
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

            // Starts as an empty array so the variable is assigned outside the using block and can
            // still be read by the deserialization step.
            byte[] sampleObjBytes = new byte[0];
            using (MemoryStream sampleObjMS = new MemoryStream())
            {
                using (BsonWriter sampleObjWriter = new BsonWriter(sampleObjMS))
                {
                    JsonSerializer sampleJS = new JsonSerializer();
                    sampleJS.Serialize(sampleObjWriter, sampleObj);
                }
                // ToArray runs after the writer is disposed, so the complete BSON document is
                // already in the stream. MemoryStream.ToArray returns the data even if the stream
                // has been closed.
                sampleObjBytes = sampleObjMS.ToArray();

                string base64Str = Convert.ToBase64String(sampleObjBytes);
                Debug.Log(base64Str);
            }

            JNSimpleObjectModel revSampleObj = null;
            using (MemoryStream rms = new MemoryStream(sampleObjBytes))
            using (BsonReader sampleObjReader = new BsonReader(rms))
            {
                JsonSerializer sampleRJS = new JsonSerializer();
                revSampleObj = sampleRJS.Deserialize<JNSimpleObjectModel>(sampleObjReader);
            }


            // The value is logged only when deserialization produced an object.
            if (revSampleObj != null)
            {
                Debug.Log(revSampleObj.StringValue);
            }
        }
    }
}
