// Stand-in for the AWS Mobile SDK for Unity (Amazon.*, callback style): no identity pool, no network. DynamoDB saves
// and the two Lambdas go to the local replacement of the game's server (LocalServer.cs); callbacks come on a later frame.
using System;
using System.IO;
using System.Text;
using Amazon.DynamoDBv2;
using Amazon.Lambda.Model;
using Amazon.Runtime;
using StandIns;

namespace Amazon
{
	public static class UnityInitializer
	{
		/// <summary>
		/// Does nothing, unlike the real initializer, which attaches the SDK's main-thread callback
		/// dispatcher.
		/// </summary>
		public static void AttachToGameObject(UnityEngine.GameObject gameObject) { }
	}

	public static class AWSConfigs
	{
		public enum HttpClientOption { UnityWebRequest }
		public static HttpClientOption HttpClient { get; set; }
	}

	public class RegionEndpoint
	{
		public static readonly RegionEndpoint USEast1 = new RegionEndpoint("us-east-1");
		RegionEndpoint(string systemName) { SystemName = systemName; }
		public string SystemName { get; private set; }
		public static RegionEndpoint GetBySystemName(string systemName) { return new RegionEndpoint(systemName); }
	}
}

namespace Amazon.Runtime
{
	public abstract class AWSCredentials { }

	public class AsyncOptions { }

	public class AmazonServiceResult<TRequest, TResponse>
	{
		public AmazonServiceResult(TResponse response, Exception exception) { Response = response; Exception = exception; }
		public TResponse Response { get; private set; }
		public Exception Exception { get; private set; }
	}

	public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);
}

namespace Amazon.CognitoIdentity
{
	public class CognitoAWSCredentials : AWSCredentials
	{
		/// <summary>
		/// Ignores its arguments; real Cognito credentials fetch keys from the identity pool.
		/// </summary>
		public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region) { }
	}
}

namespace Amazon.DynamoDBv2
{
	public interface IAmazonDynamoDB { }

	public class AmazonDynamoDBClient : IAmazonDynamoDB
	{
		public AmazonDynamoDBClient(AWSCredentials credentials, RegionEndpoint region) { }
	}

	public class AmazonDynamoDBResult
	{
		public AmazonDynamoDBResult(Exception exception) { Exception = exception; }
		public Exception Exception { get; private set; }
	}

	public delegate void AmazonDynamoDBCallback(AmazonDynamoDBResult result);
}

namespace Amazon.DynamoDBv2.DataModel
{
	[AttributeUsage(AttributeTargets.Class)]
	public class DynamoDBTableAttribute : Attribute
	{
		public DynamoDBTableAttribute(string tableName) { TableName = tableName; }
		public string TableName { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class DynamoDBPropertyAttribute : Attribute
	{
		public DynamoDBPropertyAttribute() { }
		public DynamoDBPropertyAttribute(string attributeName) { AttributeName = attributeName; }
		public string AttributeName { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class DynamoDBHashKeyAttribute : DynamoDBPropertyAttribute { }

	public class DynamoDBContext
	{
		public DynamoDBContext(IAmazonDynamoDB client) { }

		/// <summary>
		/// The real context writes to the DynamoDB table; this saves local files through
		/// LocalServer and gives any failure to the callback a frame later, ignoring asyncOptions.
		/// </summary>
		public void SaveAsync<T>(T value, AmazonDynamoDBCallback callback, AsyncOptions asyncOptions = null)
		{
			Exception error = null;
			try { LocalServer.Save(value); } catch (Exception e) { error = e; }
			if (callback != null) Later.Run(() => callback(new AmazonDynamoDBResult(error)));
		}
	}
}

namespace Amazon.S3
{
	public interface IAmazonS3 { }

	public class AmazonS3Client : IAmazonS3
	{
		public AmazonS3Client(AWSCredentials credentials, RegionEndpoint region) { }
	}
}

namespace Amazon.Lambda.Model
{
	public class InvokeRequest
	{
		public string FunctionName { get; set; }
		public string Payload { get; set; }
	}

	public class InvokeResponse
	{
		public MemoryStream Payload { get; set; }
	}
}

namespace Amazon.Lambda
{
	public interface IAmazonLambda
	{
		void InvokeAsync(InvokeRequest request, AmazonServiceCallback<InvokeRequest, InvokeResponse> callback, AsyncOptions options = null);
	}

	public class AmazonLambdaClient : IAmazonLambda
	{
		public AmazonLambdaClient(AWSCredentials credentials, RegionEndpoint region) { }

		/// <summary>
		/// LocalServer answers by function name instead of Lambda; an unknown name gives a null
		/// Response and a set Exception.
		/// </summary>
		public void InvokeAsync(InvokeRequest request, AmazonServiceCallback<InvokeRequest, InvokeResponse> callback, AsyncOptions options = null)
		{
			InvokeResponse response = null;
			Exception error = null;
			try {
				string answer = LocalServer.Invoke(request.FunctionName, request.Payload);
				response = new InvokeResponse { Payload = new MemoryStream(Encoding.UTF8.GetBytes(answer)) };
			} catch (Exception e) { error = e; }
			if (callback != null) Later.Run(() => callback(new AmazonServiceResult<InvokeRequest, InvokeResponse>(response, error)));
		}
	}
}
