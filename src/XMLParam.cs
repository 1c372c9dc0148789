using System;


/****************************************
 
 This program demonstrates the process of getting machine properies and using these as XML parameters.
 
 ****************************************/

/* this class is used to Fertch XML parameters as string*/
public static class XMLParam {

    /* this function prepares and returns XML paramter as string, to create and complete activations in standalone lock selector*/
    public static string getCreateAndCompleteActivationStandaloneXML(String LineItemId, String productKey, String lockCriteria, String lockcode)
        {
        // Arguments are concatenated without XML escaping, so a value containing < or & produces
        // malformed XML. The standalone form fills only the CLIENT_1 locking attributes.
        string xmlString = " <groupActivation groupActivationId= \"0\" ><userInput><sendNotification>false</sendNotification><activatorEmailId></activatorEmailId><activateeEmailId></activateeEmailId><comments>test</comments><executedBy>admin</executedBy><lineItem><aid></aid><externalId></externalId><lineItemIdentifier><lineItemId>" + LineItemId + "</lineItemId><productKey>" + productKey + "</productKey></lineItemIdentifier><deviceName>Device_Server01</deviceName><activationQuantity>1</activationQuantity><activationAttributes><attributeGroup groupName=\"LOCKING\"><attribute><attributeName>CLIENT_1_CRITERIA</attributeName><attributeValue>" + lockCriteria + "</attributeValue><readOnly>true</readOnly></attribute><attribute><attributeName>CLIENT_1_INFO</attributeName><attributeValue>" + lockcode + "</attributeValue><readOnly>false</readOnly> </attribute></attributeGroup></activationAttributes></lineItem></userInput> </groupActivation>";
        return xmlString;
    }
    /* this function prepares and returns XML paramter as string, to create and complete activations in network lock selector*/
    public static string getCreateAndCompleteActivationNetworkXML(String LineItemId, String productKey, String lockCriteria, String lockcode)
    {
        // Unlike the standalone form, this adds PRIMARY_1 attributes alongside the CLIENT_1 ones,
        // giving both the same criteria and lock code. Arguments are again inserted unescaped.
        string xmlString = " <groupActivation groupActivationId= \"0\" ><userInput><sendNotification>false</sendNotification><activatorEmailId></activatorEmailId><activateeEmailId></activateeEmailId><comments>test</comments><executedBy>admin</executedBy><lineItem><aid></aid><externalId></externalId><lineItemIdentifier><lineItemId>"+LineItemId+"</lineItemId><productKey>" + productKey + "</productKey></lineItemIdentifier><deviceName>Device_Server01</deviceName><activationQuantity>1</activationQuantity><activationAttributes><attributeGroup groupName=\"LOCKING\"><attribute><attributeName>PRIMARY_1_CRITERIA</attributeName><attributeValue>"+lockCriteria+"</attributeValue><readOnly>true</readOnly></attribute><attribute><attributeName>PRIMARY_1_INFO</attributeName><attributeValue>" + lockcode + "</attributeValue><readOnly>false</readOnly> </attribute><attribute><attributeName>CLIENT_1_CRITERIA</attributeName><attributeValue>" + lockCriteria + "</attributeValue><readOnly>true</readOnly></attribute><attribute><attributeName>CLIENT_1_INFO</attributeName><attributeValue>" + lockcode + "</attributeValue><readOnly>false</readOnly> </attribute></attributeGroup></activationAttributes></lineItem></userInput> </groupActivation>";
        return xmlString;
    }

}
