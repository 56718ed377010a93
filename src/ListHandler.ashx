<%@ WebHandler Language="C#" Class="ListHandler" %>
