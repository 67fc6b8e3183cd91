<?xml version="1.0"?>
<!-- The view of Browse.aspx: renders the XML of Browse.CreateXml -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" />

  <xsl:variable name="relDir" select="/Directory/RelDir" />
  <xsl:variable name="sortBy" select="/Directory/SortBy" />
  <xsl:variable name="write" select="/Directory/Right = 'write'" />

  <xsl:template match="/Directory">
    <input type="hidden" id="RelDir" value="{RelDir}" />
    <p>
      <xsl:for-each select="SubDirs/SubDir">
        \ <a href="Browse.aspx?RelDir={RelDir}"><xsl:value-of select="Name" /></a>
      </xsl:for-each>
      <xsl:if test="$write">
        [<a href="Browse.aspx?Action=paste&amp;RelDir={$relDir}&amp;DirName=Paste">Paste</a>]
      </xsl:if>
    </p>
    <p>
      Sort by:
      <a href="Browse.aspx?RelDir={$relDir}&amp;SortBy=Name">Name</a> |
      <a href="Browse.aspx?RelDir={$relDir}&amp;SortBy=Size">Size</a> |
      <a href="Browse.aspx?RelDir={$relDir}&amp;SortBy=Time">Time</a>
    </p>
    <table cellpadding="4">
      <tr valign="top">
        <xsl:for-each select="Files/Block">
          <td>
            <table><xsl:apply-templates select="File" /></table>
          </td>
        </xsl:for-each>
      </tr>
    </table>
    <xsl:apply-templates select="PageList" />
  </xsl:template>

  <xsl:template match="File">
    <tr>
      <td>
        <xsl:choose>
          <xsl:when test="Type = 'Type_Dir'">
            <a href="Browse.aspx?RelDir={$relDir}\{Name2}">[<xsl:value-of select="Name" />]</a>
          </xsl:when>
          <xsl:otherwise><xsl:value-of select="Name" /></xsl:otherwise>
        </xsl:choose>
      </td>
      <td align="right"><xsl:value-of select="Size" /></td>
      <td><xsl:value-of select="Time" /></td>
      <xsl:if test="$write">
        <td>
          <a href="Browse.aspx?Action=delete&amp;Type={Type}&amp;File={Name2}&amp;RelDir={$relDir}"
             title="{Name}" onclick="return confirm('Delete ' + this.title + '?')">Delete</a>
          <xsl:text> </xsl:text>
          <a href="Browse.aspx?Action=copy&amp;Type={Type}&amp;File={Name2}&amp;RelDir={$relDir}">Copy</a>
          <xsl:text> </xsl:text>
          <a href="javascript:void(0)" title="{Name}" onclick="Rename('{Type}', this.title)">Rename</a>
        </td>
      </xsl:if>
    </tr>
  </xsl:template>

  <xsl:template match="PageList">
    <p>
      <xsl:if test="Previous != 'NO'">
        <a href="Browse.aspx?RelDir={$relDir}&amp;SortBy={$sortBy}&amp;Page={Previous}">Previous</a>
      </xsl:if>
      <xsl:for-each select="Page/number">
        <xsl:text> </xsl:text>
        <xsl:choose>
          <xsl:when test=". = ../../CurPage"><b><xsl:value-of select="." /></b></xsl:when>
          <xsl:otherwise>
            <a href="Browse.aspx?RelDir={$relDir}&amp;SortBy={$sortBy}&amp;Page={.}"><xsl:value-of select="." /></a>
          </xsl:otherwise>
        </xsl:choose>
      </xsl:for-each>
      <xsl:if test="Next != 'NO'">
        <xsl:text> </xsl:text>
        <a href="Browse.aspx?RelDir={$relDir}&amp;SortBy={$sortBy}&amp;Page={Next}">Next</a>
      </xsl:if>
      (<xsl:value-of select="TotalPages" /> pages)
    </p>
  </xsl:template>
</xsl:stylesheet>
