/*
 * Maps items of the DynamoDB "ProductCatalog" table to Book objects for the SDK's object
 * persistence model, one property per item attribute.
 */
using UnityEngine;
using System.Collections.Generic;
using ThirdParty.MiniJSON;
using AWSSDK.Examples;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Util;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.Runtime;
using Amazon.CognitoIdentity;
using Amazon.Lambda;
using Amazon.Lambda.Model;

namespace AWSSDK.Examples
{
    [DynamoDBTable("ProductCatalog")]
    public class Book
    {
        /// <summary>
        /// With no range key declared, Id alone is the primary key, so each book needs a distinct
        /// Id.
        /// </summary>
        [DynamoDBHashKey]       // Hash key.
        public int Id { get; set; }
        [DynamoDBProperty]
        public string Title { get; set; }
        [DynamoDBProperty]
        public string ISBN { get; set; }
        /// <summary>
        /// Stored under the attribute name "Authors" rather than the property name.
        /// </summary>
        [DynamoDBProperty("Authors")]    // Multi-valued (set type) attribute.
        public List<string> BookAuthors { get; set; }
    }
}
