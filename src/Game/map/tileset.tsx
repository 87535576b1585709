<?xml version="1.0" encoding="UTF-8"?>
<tileset version="1.2" name="tileset" tilewidth="8" tileheight="8" tilecount="2" columns="2">
 <image source="../tiles.png" width="16" height="8"/>
 <tile id="1">
  <properties>
   <property name="Type" value="1"/>
   <property name="Solid" value="true"/>
   <property name="Name" value="wall"/>
  </properties>
 </tile>
</tileset>
